// Stand-in for Xamarin.Essentials: FilePicker returns the next file of $SAFETYPRODUCT_PICKER_DIR (null when none: cancelled); Geolocation reads $SAFETYPRODUCT_GPS ("lat,lon").
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    static class DeviceFolder
    {
        static readonly HashSet<string> Used = new HashSet<string>();

        public static string NextPickerFile()
        {
            var dir = Environment.GetEnvironmentVariable("SAFETYPRODUCT_PICKER_DIR");
            if (string.IsNullOrEmpty(dir) || !Directory.Exists(dir)) return null;
            lock (Used)
            {
                var next = Directory.GetFiles(dir).Select(Path.GetFullPath).OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault(f => !Used.Contains(f));
                if (next != null) Used.Add(next);
                return next;
            }
        }

        public static (double lat, double lon) Gps()
        {
            var parts = (Environment.GetEnvironmentVariable("SAFETYPRODUCT_GPS") ?? "0,0").Split(',');
            return (double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture));
        }
    }

    public class FileBase
    {
        public FileBase(string fullPath) { FullPath = fullPath; FileName = Path.GetFileName(fullPath); }
        public string FullPath { get; }
        public string FileName { get; set; }
        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }

    public class FileResult : FileBase
    {
        public FileResult(string fullPath) : base(fullPath) { }
    }

    public class FilePickerFileType
    {
        readonly IDictionary<DevicePlatform, IEnumerable<string>> _types;
        public FilePickerFileType(IDictionary<DevicePlatform, IEnumerable<string>> fileTypes) { _types = fileTypes; }
        public IEnumerable<string> Value => _types.TryGetValue(DeviceInfo.Platform, out var t) ? t : Enumerable.Empty<string>();
    }

    public class PickOptions
    {
        public FilePickerFileType FileTypes { get; set; }
    }

    public static class FilePicker
    {
        /// <summary>
        /// The options are ignored, so FileTypes filters nothing. The library's picker offers only
        /// files of the given types.
        /// </summary>
        public static Task<FileResult> PickAsync(PickOptions options = null)
            => Task.FromResult(DeviceFolder.NextPickerFile() is string f ? new FileResult(f) : null);
    }

    public enum GeolocationAccuracy { Default, Lowest, Low, Medium, High, Best }

    public class GeolocationRequest
    {
        public GeolocationAccuracy DesiredAccuracy { get; set; }
        public TimeSpan Timeout { get; set; }
    }

    public class Location
    {
        public Location(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public static class Geolocation
    {
        /// <summary>
        /// The request's accuracy and timeout are ignored here.
        /// </summary>
        public static Task<Location> GetLocationAsync(GeolocationRequest request)
        {
            var (lat, lon) = DeviceFolder.Gps();
            return Task.FromResult(new Location(lat, lon));
        }
    }
}
