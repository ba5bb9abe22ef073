// Stand-in for Xamarin.Forms.Maps (not served): the map view keeps its pins, settings and the
// region it was last moved to, so the device screen can show them. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace Xamarin.Forms.Maps
{
    public enum MapType
    {
        Street,
        Satellite,
        Hybrid
    }

    public enum PinType
    {
        Generic,
        Place,
        SavedPin,
        SearchResult
    }

    public struct Position
    {
        /// <summary>
        /// Keeps both values as given; Xamarin.Forms.Maps clamps latitude to -90..90 and longitude
        /// to -180..180.
        /// </summary>
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }
    }

    public struct Distance
    {
        public double Meters { get; }

        private Distance(double meters)
        {
            Meters = meters;
        }

        public static Distance FromKilometers(double kilometers)
        {
            return new Distance(kilometers * 1000);
        }
    }

    public class MapSpan
    {
        public Position Center { get; }

        public Distance Radius { get; }

        private MapSpan(Position center, Distance radius)
        {
            Center = center;
            Radius = radius;
        }

        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
        {
            return new MapSpan(center, radius);
        }
    }

    public class Pin
    {
        public PinType Type { get; set; }

        public string Label { get; set; }

        public string Address { get; set; }

        public Position Position { get; set; }
    }

    public class Map : View
    {
        public MapType MapType { get; set; }

        public bool HasScrollEnabled { get; set; }

        public bool HasZoomEnabled { get; set; }

        public bool IsShowingUser { get; set; }

        public IList<Pin> Pins { get; } = new List<Pin>();

        public MapSpan VisibleRegion { get; private set; }

        public void MoveToRegion(MapSpan mapSpan)
        {
            // Sets VisibleRegion at once; in Xamarin.Forms.Maps the renderer sets it after the map
            // has moved.
            VisibleRegion = mapSpan ?? throw new ArgumentNullException(nameof(mapSpan));
        }
    }
}
