// Stand-in for Xamarin.Essentials: app and device facts of an Android phone, main thread, vibration and connectivity ($SAFETYPRODUCT_OFFLINE=1: no network).
using System;
using System.Linq;
using System.Reflection;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        static Assembly App => AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == "SafetyProduct") ?? Assembly.GetEntryAssembly();
        public static Version Version => App?.GetName().Version ?? new Version(1, 0, 0, 0);
        public static string VersionString => Version.ToString(3);
        public static void ShowSettingsUI() => Console.WriteLine("[settings] open app settings");
    }

    public readonly record struct DevicePlatform(string Name)
    {
        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");
        public override string ToString() => Name;
    }

    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Android;
        public static Version Version => new Version(13, 0);
    }

    public enum DisplayOrientation { Unknown, Portrait, Landscape }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density, DisplayOrientation orientation)
        { Width = width; Height = height; Density = density; Orientation = orientation; }
        public double Width { get; }
        public double Height { get; }
        public double Density { get; }
        public DisplayOrientation Orientation { get; }
    }

    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo => new DisplayInfo(1080, 2400, 2.625, DisplayOrientation.Portrait);
    }

    public static class MainThread
    {
        /// <summary>
        /// The action runs at once on the calling thread, unlike Xamarin.Essentials, which posts it
        /// to the main thread.
        /// </summary>
        public static void BeginInvokeOnMainThread(Action action) => action();
    }

    public static class Vibration
    {
        /// <summary>
        /// These bodies are empty, so nothing vibrates or stops.
        /// </summary>
        public static void Vibrate(double duration) { }
        public static void Cancel() { }
    }

    public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess => Environment.GetEnvironmentVariable("SAFETYPRODUCT_OFFLINE") == "1" ? NetworkAccess.None : NetworkAccess.Internet;
    }
}
