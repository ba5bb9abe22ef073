/*
 * Computes the great-circle distance between two coordinates with the haversine formula, then
 * scales the central angle by an earth radius chosen for the requested unit.
 */
using System;

namespace QuavoRo.Helpers
{
    public static class MapHelper
    {
        /// <summary>
        /// The great-circle distance between two points (haversine formula), in the given unit.
        /// </summary>
        public static double Distance(Coordinate from, Coordinate to, UnitsOfLength unitsOfLength)
        {
            double earthRadius;
            switch (unitsOfLength)
            {
                case UnitsOfLength.Kilometer:
                    earthRadius = 6371.0;
                    break;
                case UnitsOfLength.NauticalMiles:
                    earthRadius = 3440.065;
                    break;
                // Any unit value other than kilometres or nautical miles gets the mean earth
                // radius in miles.
                default:
                    earthRadius = 3958.8;
                    break;
            }

            var dLat = ToRadians(to.Latitude - from.Latitude);
            var dLon = ToRadians(to.Longitude - from.Longitude);
            var a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2)
                + Math.Cos(ToRadians(from.Latitude)) * Math.Cos(ToRadians(to.Latitude)) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            // Doubling the atan2 of sqrt(a) and sqrt(1 - a) gives the central angle in radians:
            // two points one degree of latitude apart give about 0.01745 rad, or 111.2 km.
            return earthRadius * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }

        private static double ToRadians(double degrees)
        {
            return degrees * Math.PI / 180;
        }
    }
}
