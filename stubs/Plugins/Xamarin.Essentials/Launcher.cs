// Stand-in for Xamarin.Essentials: Launcher and Browser print the address (or file) they open and succeed.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        public static Task<bool> CanOpenAsync(string uri) => Task.FromResult(Uri.TryCreate(uri, UriKind.Absolute, out _));
        public static Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(uri != null);
        public static Task OpenAsync(string uri) { Console.WriteLine($"[launcher] open {uri}"); return Task.CompletedTask; }
        public static Task OpenAsync(Uri uri) => OpenAsync(uri?.ToString());
        public static Task OpenAsync(OpenFileRequest request) { Console.WriteLine($"[launcher] open file {request.File.FullPath}"); return Task.CompletedTask; }
    }

    public class ReadOnlyFile : FileBase
    {
        public ReadOnlyFile(string fullPath) : base(fullPath) { }
    }

    public class OpenFileRequest
    {
        /// <summary>
        /// The title is dropped here; the library's OpenFileRequest keeps it in a Title property.
        /// </summary>
        public OpenFileRequest(string title, ReadOnlyFile file) { File = file; }
        public ReadOnlyFile File { get; }
    }

    public static class Browser
    {
        public static Task<bool> OpenAsync(string uri) { Console.WriteLine($"[launcher] open {uri}"); return Task.FromResult(true); }
        public static Task<bool> OpenAsync(Uri uri) => OpenAsync(uri?.ToString());
    }
}
