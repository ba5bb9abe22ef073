/*
 * Declares dialogs: one-button notices, optionally with a dismiss callback, and two-button
 * confirmations.
 */
using System;

namespace QuavoRo.UI.Dialogs
{
    public partial interface IMessageDialog
    {
        void Show(string title, string message, string buttonTitle);
        void Show(string title, string message, string buttonTitle, Action dismiss);
        /// <summary>
        /// dismissNegative may be omitted and then defaults to null.
        /// </summary>
        void Confirm(string title, string message, string positiveButtonTitle, string negativeButtonTitle, Action dismissPositive, Action dismissNegative = null);
    }
}
