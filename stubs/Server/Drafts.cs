// Stand-in for the app's REST backend: report drafts (the URLs the app's DraftService calls).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace SafetyProduct.Server
{
    public static partial class BackendServer
    {
        static void MapDrafts(WebApplication app, State s)
        {
            Draft Mine(HttpContext c, int? id) => s.Drafts.FirstOrDefault(d => d.Id == id && d.UserName == U(c).UserName);

            app.MapGet("/api/DraftsApi", (HttpContext c) => Results.Json(s.Drafts.Where(d => d.UserName == U(c).UserName).OrderByDescending(d => d.Modified)
                .Select(d => new
                {
                    d.Id, ReportTypeId = d.Data.Int("Type"), DraftData = d.Data.ToJsonString(), CreatedDate = d.Created, ModifiedDate = d.Modified,
                    Description = DescriptionOf(d.Data)
                })));

            // a draft comes back with its photos, as the wizard shows them: each list of image ids also as a list of images
            app.MapGet("/api/DraftsApi/{id:int}", (HttpContext c, int id) =>
            {
                if (Mine(c, id) is not { } d) return NotFound("The draft");
                var o = (JsonObject)d.Data.DeepClone();
                JsonArray Images(IEnumerable<int> ids) => new(ids.Select(i => (JsonNode)new JsonObject
                {
                    ["Id"] = i, ["ImageUrl"] = FileUrl(c, i), ["Description"] = s.Files.FirstOrDefault(f => f.Id == i)?.Description
                }).ToArray());
                var vehicles = (o["StatementMotorVehicles"] as JsonArray)?.OfType<JsonObject>().ToList() ?? new List<JsonObject>();
                o["Id"] = d.Id;
                o["Images"] = Images(o.Ints("ImageIds"));
                o["PreventativeActionImages"] = Images(o.Ints("PreventativeActionImagesIds"));
                o["CompanyCitationImages"] = Images(o.Ints("CompanyCitationImageIds"));
                o["DriverCitationImages"] = Images(o.Ints("DriverCitationImageIds"));
                o["MotorVehicleImages"] = Images(vehicles.SelectMany(v => v.Where(p => p.Key.EndsWith("ImageId")).Select(p => v.Int(p.Key) ?? 0)).Where(i => i != 0));
                o["TrailerImages"] = Images(vehicles.SelectMany(v => v.Ints("TrailerImages")));
                return Results.Json(o);
            });

            app.MapPost("/api/DraftsApi", async (HttpContext c) =>
            {
                var b = await Body(c.Request);
                if (b == null || b.Count == 0) return Bad("The draft is empty or not JSON.");
                var existingId = b.Int("ReportDraftId");
                var d = Mine(c, existingId);
                if (existingId is > 0 && d == null) return NotFound("The draft");
                if (d == null) s.Drafts.Add(d = new Draft { Id = s.NewId(), UserName = U(c).UserName, Created = DateTime.UtcNow });
                d.Data = b; d.Modified = DateTime.UtcNow;
                return Results.Json(d.Id);
            });

            app.MapDelete("/api/DraftsApi/{id:int}", (HttpContext c, int id) =>
            {
                var d = Mine(c, id);
                if (d == null) return NotFound("The draft");
                s.Drafts.Remove(d);
                return Results.Json(true);
            });
        }
    }
}
