// Stand-in for the app's REST backend: report submission (incident, close call, observation), report media and "my submitted reports".
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace SafetyProduct.Server
{
    public static partial class BackendServer
    {
        static readonly string[] DescriptionKeys = { "IncidentActivityDescription", "Description", "IncidentDescription", "ObservationDescription", "SuggestionIdea", "IncidentPreventionText", "HazMatText" };

        static void MapReports(WebApplication app, State s)
        {
            app.MapPost("/api/mobile/UpdateIncident", async (HttpContext c) =>
            {
                var b = await Body(c.Request); var u = U(c);
                if (b == null || b.Count == 0) return Bad("The report is empty or not JSON.");
                if (!u.IsActive) return Err(400, "Account inactive", "This account is no longer active.", 6);
                var facility = b.Int("FacilityId");
                if (facility != null && s.Facility(facility) is not { IsActive: true }) return Err(400, "Inactive facility", "The facility is not active.", 24);
                var report = new Report
                {
                    Id = s.NewId(), StatementId = s.NewId(), Type = b.Int("Type") ?? 1, Submitted = DateTime.UtcNow, Data = b,
                    UserName = b.Bool("IsIncognito") == true ? null : u.UserName
                };
                s.Reports.Add(report);
                if (b.Int("ReportDraftId") is int draftId) s.Drafts.RemoveAll(d => d.Id == draftId && d.UserName == u.UserName);
                return Results.Json(new { IncidentId = report.Id.ToString(), StatementId = report.StatementId.ToString(), Error = "" });
            });

            app.MapPost("/api/mobile/savefile", async (HttpContext c, string type, int? imageIndex) =>
            {
                var b = await Body(c.Request);
                var bytes = FromBase64(b?.Str("Content"));
                if (bytes == null || bytes.Length == 0) return Err(400, "Empty file", "The file has no content.", 10);
                var kind = type is "m4a" or "aac" ? "audio" : "photo";
                var f = s.AddFile(U(c).UserName, kind, type ?? "png", null, b.Str("Description"), bytes);
                return Results.Json(new { FileStorageKey = f.Id.ToString(), FileType = f.FileType, ImageIndex = imageIndex, Error = "" });
            });

            app.MapDelete("/api/mobile/DeleteFile", (HttpContext c, int fileId) =>
            {
                var f = s.Files.FirstOrDefault(x => x.Id == fileId && x.UserName == U(c).UserName);
                if (f == null) return NotFound("The file");
                s.Files.Remove(f);
                return Results.NoContent();
            });

            app.MapPost("/api/SubmittedReportsApi/LoadReports", async (HttpContext c) =>
            {
                var b = await Body(c.Request) ?? new JsonObject(); var u = U(c);
                var from = b.Date("StartDate")?.Date ?? DateTime.MinValue; var to = b.Date("EndDate")?.Date.AddDays(1) ?? DateTime.MaxValue;
                var type = b.Int("TypeId");
                var items = s.Reports.Where(r => r.UserName == u.UserName && r.Submitted >= from && r.Submitted < to && (type == null || r.Type == type))
                    .OrderByDescending(r => r.Submitted).ToList();
                return Results.Json(new
                {
                    TotalRecords = items.Count,
                    Values = Page(items, b.Int("Page"), ListPageSize).Select(r => new
                    {
                        r.Id, ReportDate = new DateTimeOffset(r.Submitted), ReportType = TypeName(s, r.Type),
                        Classification = r.Data.Bool("IsEmergency") == true ? "Emergency" : r.Data.Str("Classification") ?? TypeName(s, r.Type),
                        Facility = s.Facility(r.Data.Int("FacilityId"))?.Name, Location = LocationText(s, r), Description = DescriptionOf(r.Data) ?? ""
                    })
                });
            });

            app.MapGet("/api/ReportSummaryApi/GetSubmittedReportSummary", (HttpContext c, int id) =>
            {
                var u = U(c);
                var r = s.Reports.FirstOrDefault(x => x.Id == id && x.UserName == u.UserName);
                if (r == null) return NotFound("The report");
                var actions = s.Tasks.Where(t => t.IncidentId == r.Id).ToList();
                return Results.Json(new
                {
                    LanguageId = u.LanguageId, IncidentId = r.Id, SummaryDate = new DateTimeOffset(r.Submitted),
                    FacilityName = s.Facility(r.Data.Int("FacilityId"))?.Name, IncidentActivityDescription = DescriptionOf(r.Data) ?? "",
                    InvestigationSummary = actions.Where(t => t.TaskTypeId == 3).Select(t => t.Title + (t.IsComplete ? ": " + t.Resolution : "")).ToList(),
                    PreventativeActions = actions.Where(t => t.TaskTypeId == 2).Select(t => new
                    {
                        t.Id, Action = t.Title, TargetDate = t.DueDate.ToString("yyyy-MM-dd"), CompletionDate = t.CompletedDate?.ToString("yyyy-MM-dd")
                    }),
                    Images = r.Data.Ints("ImageIds").Select(i => new { ImageUrl = FileUrl(c, i), s.Files.FirstOrDefault(f => f.Id == i)?.Description }),
                    IncidentDate = new DateTimeOffset(r.Data.Date("IncidentDate") ?? r.Submitted), LocationDetails = LocationText(s, r),
                    IncidentTypeId = r.Type, ObservationType = r.Data.Str("ObservationType")
                });
            });
        }

        static string TypeName(State s, int type) => s.Company.ReportTypes.TryGetValue(type.ToString(), out var n) ? n : "Report";

        static string DescriptionOf(JsonObject data) => DescriptionKeys.Select(k => data.Str(k)).FirstOrDefault(v => !string.IsNullOrWhiteSpace(v));

        static string LocationText(State s, Report r) =>
            r.Data.Str("IncidentLocationDetail") ?? s.Location(r.Data.Int("FacilitiesLocationId"))?.Name ?? r.Data.Str("IncidentLocation");
    }
}
