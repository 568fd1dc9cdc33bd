using System;

namespace QuaraTo
{
    /// <summary>
    /// A latitude and longitude in degrees.
    /// </summary>
    public class LatLon
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LatLon"/> class.
        /// </summary>
        public LatLon(double lat, double lon)
        {
            this.Lat = lat;
            this.Lon = lon;
        }

        /// <summary>
        /// Gets the latitude.
        /// </summary>
        public double Lat { get; }

        /// <summary>
        /// Gets the longitude.
        /// </summary>
        public double Lon { get; }
    }

    /// <summary>
    /// Great-circle distance by the haversine formula.
    /// </summary>
    public static class Haversine
    {
        const double EarthRadiusKm = 6371;

        /// <summary>
        /// The distance in kilometres between two positions.
        /// </summary>
        public static double GetDistanceKM(LatLon from, LatLon to)
        {
            var dLat = ToRadians(to.Lat - from.Lat);
            var dLon = ToRadians(to.Lon - from.Lon);
            var a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                    Math.Cos(ToRadians(from.Lat)) * Math.Cos(ToRadians(to.Lat)) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return EarthRadiusKm * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }

        static double ToRadians(double degrees)
        {
            return degrees * Math.PI / 180;
        }
    }
}
