/*
 * Holds the web service and sign-in settings read from appconfig.json in the app's base directory;
 * Load deserializes the whole file into one instance.
 */
using System;
using System.IO;
using Newtonsoft.Json;

namespace SafetyProduct
{
    public class AppConfiguration
    {
        public string WebServiceBaseUrl { get; set; }
        public string AuthApiUrl { get; set; }
        public string AuthClientId { get; set; }

        public static AppConfiguration Load() =>
            JsonConvert.DeserializeObject<AppConfiguration>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "appconfig.json")));
    }
}
