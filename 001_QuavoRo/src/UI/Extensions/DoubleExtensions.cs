/*
 * Limits a double to [min, max]; if min exceeds max, max is returned.
 */
using System;

namespace QuavoRo.UI.Extensions
{
    public static class DoubleExtensions
    {
        public static double Clamp(this double self, double min, double max) => Math.Min(max, Math.Max(self, min));
    }
}
