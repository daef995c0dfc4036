/*
 * Supplies a shared HttpClient, lets its configuration be refreshed, and is disposable.
 */
using System;
using System.Net.Http;

namespace SafetyProduct
{
    public interface IClientLocator : IDisposable
    {
        HttpClient Client { get; }
        void RefreshClientConfig();
    }
}
