/*
 * Enumerates distance units, with explicit integer values for Miles, Kilometer and NauticalMiles.
 */
namespace QuavoRo.Helpers
{
    public enum UnitsOfLength
    {
        Miles = 0,
        Kilometer = 1,
        NauticalMiles = 2
    }
}
