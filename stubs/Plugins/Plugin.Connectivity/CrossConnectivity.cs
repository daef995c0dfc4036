// Stand-in for Plugin.Connectivity: connected unless $SAFETYPRODUCT_OFFLINE=1 (the same switch as Xamarin.Essentials.Connectivity).
using System;
using Plugin.Connectivity.Abstractions;
using Xamarin.Essentials;

namespace Plugin.Connectivity.Abstractions
{
    public interface IConnectivity : IDisposable
    {
        bool IsConnected { get; }
    }
}

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        /// <summary>
        /// Each read gives a new instance, where the plugin hands out one shared instance.
        /// </summary>
        public static IConnectivity Current => new ConnectivityImplementation();

        sealed class ConnectivityImplementation : IConnectivity
        {
            public bool IsConnected => Xamarin.Essentials.Connectivity.NetworkAccess == NetworkAccess.Internet;
            public void Dispose() { }
        }
    }
}
