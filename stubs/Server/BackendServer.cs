// Stand-in for the app's REST backend: the host (ASP.NET Core minimal API), token check, shared helpers and file downloads.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace SafetyProduct.Server
{
    public static partial class BackendServer
    {
        static readonly string[] Anonymous = { "/APIMobileVersion/", "/files/", "/File/DownloadAudio" };
        static readonly JsonNodeOptions NodeOptions = new() { PropertyNameCaseInsensitive = true };

        public static State State { get; private set; }

        public static WebApplication Build(string[] args, string seedPath = null)
        {
            var state = State.Load(seedPath ?? Path.Combine(AppContext.BaseDirectory, "seed.json"));
            State = state;
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args ?? Array.Empty<string>(), ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Services.AddSingleton(state);
            builder.Services.ConfigureHttpJsonOptions(o =>
            {
                o.SerializerOptions.PropertyNamingPolicy = null; o.SerializerOptions.DictionaryKeyPolicy = null; o.SerializerOptions.IncludeFields = true;
                o.SerializerOptions.DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull;
            });
            var app = builder.Build();
            var gate = new SemaphoreSlim(1, 1);
            app.Use(async (ctx, next) =>
            {
                var path = ctx.Request.Path.Value ?? "";
                if (!Anonymous.Any(a => path.StartsWith(a, StringComparison.OrdinalIgnoreCase)))
                {
                    var header = ctx.Request.Headers.Authorization.ToString().Trim();
                    var token = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header.Substring(7).Trim() : null;
                    var name = UserOfToken(token, state.TokenSecret); var user = state.UserByName(name);
                    if (user == null) { await (name == null ? Err(401, "Unauthorized", "Missing or invalid token.", 15) : Err(403, "No account", "No account for this user.", 15)).ExecuteAsync(ctx); return; }
                    ctx.Items["user"] = user;
                }
                await gate.WaitAsync();
                try { await next(ctx); } finally { gate.Release(); }
            });
            MapAccount(app, state); MapPickers(app, state); MapReports(app, state); MapAudits(app, state);
            MapTasks(app, state); MapSdsAndDocuments(app, state); MapCredentials(app, state); MapDrafts(app, state);
            app.MapGet("/files/{id:int}", (int id) => state.Files.FirstOrDefault(f => f.Id == id) is { } f
                ? Results.File(f.Content, Mime(f.FileType), f.FileName) : Results.NotFound());
            app.MapGet("/File/DownloadAudio", (int fileId) => state.Files.FirstOrDefault(f => f.Id == fileId) is { } f
                ? Results.File(f.Content, Mime(f.FileType), f.FileName) : Results.NotFound());
            return app;
        }

        public static (WebApplication App, string BaseAddress) Start(string url = "http://127.0.0.1:0", string seedPath = null)
        {
            var app = Build(new[] { "--urls", url }, seedPath);
            app.StartAsync().GetAwaiter().GetResult();
            var address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First().TrimEnd('/');
            return (app, address);
        }

        internal static User U(HttpContext c) => (User)c.Items["user"];
        internal static string Base(HttpContext c) => $"{c.Request.Scheme}://{c.Request.Host}";
        internal static string FileUrl(HttpContext c, int? id) => id == null ? null : $"{Base(c)}/files/{id}";

        internal static IResult Err(int status, string title, string message, int code = 0) => Results.Json(new
        {
            Error = title, ErrorTitle = title, ErrorMessage = message, ExceptionCode = code,
            ContentEncoding = (object)null, ContentType = (object)null,
            Data = new { ErrorTitle = title, ErrorMessage = message, ErrorCode = code }, JsonRequestBehavior = 0
        }, statusCode: status);

        internal static IResult NotFound(string what) => Err(404, "Not found", what + " was not found.", 4);
        internal static IResult Bad(string message, int code = 13) => Err(400, "Invalid data", message, code);

        internal static async Task<JsonObject> Body(HttpRequest r)
        {
            try { return await JsonNode.ParseAsync(r.Body, NodeOptions) as JsonObject ?? new JsonObject(NodeOptions); }
            catch (JsonException) { return null; }
        }

        internal static JsonObject Parse(string json) => JsonNode.Parse(json, NodeOptions) as JsonObject;

        internal static string Str(this JsonObject o, string key)
        {
            var n = o?[key];
            return n is JsonValue v ? (v.TryGetValue(out string s) ? s : v.ToJsonString().Trim('"')) : n?.ToJsonString();
        }

        internal static int? Int(this JsonObject o, string key) =>
            long.TryParse(o.Str(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? (int)v : null;

        internal static bool? Bool(this JsonObject o, string key) => bool.TryParse(o.Str(key), out var v) ? v : null;

        internal static DateTime? Date(this JsonObject o, string key) => ParseDate(o.Str(key));

        internal static DateTime? ParseDate(string s) =>
            DateTimeOffset.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var d) ? d.UtcDateTime : null;

        internal static List<int> Ints(this JsonObject o, string key) => o?[key] is JsonArray a
            ? a.Select(n => int.TryParse(n?.ToJsonString().Trim('"'), out var v) ? v : 0).Where(v => v != 0).ToList()
            : new List<int>();

        internal static DateTime? Since(HttpRequest r) => ParseDate(r.Query["lastRequestedDate"]);

        internal static int PageOf(int? page) => Math.Max(1, page ?? 1);

        internal static List<T> Page<T>(IEnumerable<T> items, int? page, int size) => items.Skip((PageOf(page) - 1) * size).Take(size).ToList();

        internal static string Mime(string type) => type?.ToLowerInvariant() switch
        {
            null or "" => "application/octet-stream",
            var t when t.Contains('/') => t,
            "png" => "image/png", "jpg" or "jpeg" => "image/jpeg", "pdf" => "application/pdf",
            "m4a" or "aac" => "audio/" + type.ToLowerInvariant(),
            _ => "application/octet-stream"
        };

        internal static byte[] FromBase64(string s)
        {
            if (string.IsNullOrEmpty(s)) return null;
            var comma = s.IndexOf(',');
            if (s.StartsWith("data:") && comma > 0) s = s.Substring(comma + 1);
            try { return Convert.FromBase64String(s); } catch (FormatException) { return null; }
        }
    }
}
