// Stand-in for the app's REST backend: report drafts (the URLs the app's DraftService calls).
using System;
using System.Linq;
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

            app.MapGet("/api/DraftsApi/{id:int}", (HttpContext c, int id) => Mine(c, id) is { } d ? Results.Json(d.Data) : NotFound("The draft"));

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
