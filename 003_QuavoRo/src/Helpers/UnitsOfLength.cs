/*
 * Units in which a distance value can be expressed.
 */
namespace QuavoRo.Helpers
{
    public enum UnitsOfLength
    {
        Miles, Kilometer, NauticalMiles
    } 
}
