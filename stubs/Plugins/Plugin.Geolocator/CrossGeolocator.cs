// Stand-in for Plugin.Geolocator: the position comes from $SAFETYPRODUCT_GPS ("lat,lon", default "0,0").
using System;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;
using Xamarin.Essentials;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public Position(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public interface IGeolocator
    {
        double DesiredAccuracy { get; set; }
        Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false);
    }
}

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static IGeolocator Current { get; set; } = new Geolocator();

        sealed class Geolocator : IGeolocator
        {
            public double DesiredAccuracy { get; set; } = 100;

            /// <summary>
            /// Timeout, token, includeHeading and DesiredAccuracy are ignored; the result is ready
            /// at once and is never cancelled, unlike the plugin.
            /// </summary>
            public Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false)
            {
                var (lat, lon) = DeviceFolder.Gps();
                return Task.FromResult(new Position(lat, lon));
            }
        }
    }
}
