// Stand-in for the app's REST backend: safety data sheets (search, facility filter, PDF, new-sheet requests) and the documents library.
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
        const int ListPageSize = 10;

        static bool Has(string text, string value) => !string.IsNullOrEmpty(value) && value.Contains(text, StringComparison.OrdinalIgnoreCase);

        static void MapSdsAndDocuments(WebApplication app, State s)
        {
            app.MapGet("/getSdsFacilities", () => Results.Json(s.Facilities.Where(f => f.IsActive && s.Materials.Any(m => m.FacilityIds.Contains(f.Id)))
                .OrderBy(f => f.Name).Select(f => new
                {
                    CompanyId = 1, f.Id, f.Name, f.IsActive, f.BusinessUnitId,
                    FacilityLocations = f.Locations.Select(l => new { l.Id, l.Name, FacilityId = f.Id, l.IsOther, l.IsActive })
                })));

            app.MapPost("/api/SDSMaterials/loadData", async (HttpContext c) =>
            {
                var b = await Body(c.Request) ?? new JsonObject();
                var text = b.Str("SearchText")?.Trim(); var facility = b.Int("FacilityId"); var location = b.Int("FacilityLocationId");
                var items = s.Materials.Where(m => (facility == null || m.FacilityIds.Contains(facility.Value)) && (location == null || m.LocationIds.Contains(location.Value))
                        && (string.IsNullOrEmpty(text) || Has(text, m.Name) || Has(text, m.Manufacturer) || Has(text, m.CasNumbers) || Has(text, m.SheetCode)))
                    .OrderBy(m => m.Name).ToList();
                return Results.Json(new
                {
                    total = items.Count,
                    Results = Page(items, b.Int("Page"), ListPageSize).Select(m => new
                    {
                        id = m.Id, name = m.Name, sheetCode = m.SheetCode, m.Manufacturer, m.GroupName, m.Groups, SheetId = m.Id, m.CasNumbers,
                        ReviewDate = m.ReviewDaysAgo == null ? (DateTimeOffset?)null : new DateTimeOffset(DateTime.UtcNow.Date.AddDays(-m.ReviewDaysAgo.Value))
                    })
                });
            });

            app.MapGet("/getsdspdf/{materialId:int}", (int materialId) => s.Materials.FirstOrDefault(m => m.Id == materialId) is { } m
                ? Results.Json(new { FileName = m.SheetCode + ".pdf", Content = Content.For(m.SheetCode + ".pdf", $"Safety data sheet {m.SheetCode}: {m.Name} ({m.Manufacturer})") })
                : NotFound("The safety data sheet"));

            app.MapPost("/sendSdsRequest", async (HttpContext c) =>
            {
                var b = await Body(c.Request); var u = U(c);
                if (string.IsNullOrWhiteSpace(b?.Str("productName"))) return Err(400, "SDS error", "The product name is required.", 21);
                if (b["file"] is JsonObject file && FromBase64(file.Str("Content") ?? file.Str("Data") ?? file.Str("FileData")) is { Length: > 0 } bytes)
                    b["storageDetailId"] = s.AddFile(u.UserName, "sds", file.Str("Type") ?? "pdf", file.Str("Description"), b.Str("productName"), bytes).Id;
                s.SdsRequests.Add(new SdsRequest { Id = s.NewId(), UserName = u.UserName, Created = DateTime.UtcNow, Data = b });
                return Results.Json(true);
            });

            string TagNames(Document d) => string.Join(", ", d.TagIds.Select(t => s.DocumentTags.FirstOrDefault(x => x.Id == t)?.Name).Where(n => n != null));

            app.MapGet("/getDocumentTags", () => Results.Json(s.DocumentTags.OrderBy(t => t.Name).Select(t => new { t.Id, t.Name })));

            app.MapPost("/loadDocuments", async (HttpContext c) =>
            {
                var b = await Body(c.Request) ?? new JsonObject();
                var text = b.Str("SearchText")?.Trim(); var tags = b.Ints("TagIds");
                IEnumerable<Document> items = s.Documents.Where(d => (tags.Count == 0 || tags.Any(d.TagIds.Contains))
                    && (string.IsNullOrEmpty(text) || Has(text, d.Name) || Has(text, d.Description) || Has(text, TagNames(d))));
                items = b.Bool("IsSortByDesc") == true ? items.OrderByDescending(d => d.IsPinned).ThenByDescending(d => d.Name)
                    : items.OrderByDescending(d => d.IsPinned).ThenBy(d => d.Name);
                var list = items.ToList();
                return Results.Json(new
                {
                    TotalRecords = list.Count,
                    Documents = Page(list, b.Int("Page"), ListPageSize).Select(d => new { d.Id, d.Name, d.Description, Tags = TagNames(d), d.TagIds, d.IsPinned, CreatedDate = d.Created })
                });
            });

            app.MapGet("/getViewDocument", (HttpContext c, int id) => s.Documents.FirstOrDefault(d => d.Id == id) is { } d
                ? Results.Json(new { d.Id, d.Name, d.Description, Tags = TagNames(d), File = new { Id = d.FileId, FileUrl = FileUrl(c, d.FileId), Description = d.FileName, Type = "pdf" } })
                : Err(404, "Document deleted", "The document was not found.", 34));
        }
    }
}
