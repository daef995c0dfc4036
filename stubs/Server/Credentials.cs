// Stand-in for the app's REST backend: credentials (certifications), certified employees, dashboard counts and filters, photos and e-learning.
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
        public static readonly string[] CertificationStatuses = { "None", "Active", "SoonExpired", "Archived", "Required", "Renewal", "Revoked", "Suspended" };

        public static int StatusOf(Assignment a)
        {
            if (a.Status != null) return Array.IndexOf(CertificationStatuses, a.Status);
            if (a.CertifiedDate == null) return 4;
            var today = DateTime.UtcNow.Date;
            if (!a.IsNonExpiring && a.ExpirationDate is DateTime exp)
                return exp < today ? 3 : exp <= today.AddDays(a.NoticeDaysUntilExpiration) ? 2 : 1;
            return 1;
        }

        static void MapCredentials(WebApplication app, State s)
        {
            object Storage(HttpContext c, int id, int entityId)
            {
                var f = s.Files.First(x => x.Id == id);
                return new { Id = id, fileName = f.FileName, description = f.Description, urlStorage = FileUrl(c, id), fileStorageKey = id.ToString(), fileType = f.FileType, url = FileUrl(c, id), EntityId = entityId };
            }
            List<int> FilesOf(Assignment a, bool pdf) => a.FileIds.Where(i => s.Files.First(f => f.Id == i).FileType == "pdf" == pdf).ToList();
            object Assignment(HttpContext c, Assignment a)
            {
                var status = StatusOf(a);
                var pdfs = FilesOf(a, true).Select(i => Storage(c, i, a.Id)).ToList(); var images = FilesOf(a, false).Select(i => FileUrl(c, i)).ToList();
                return new
                {
                    a.Id, a.IsNonExpiring, CertificationId = a.CredentialId, CertificationName = s.Credentials.FirstOrDefault(x => x.Id == a.CredentialId)?.Name,
                    UserId = a.EmployeeId, IsActive = status is 1 or 2, ExpirationDate = Offset(a.ExpirationDate), CertifiedDate = Offset(a.CertifiedDate), DueDate = Offset(a.DueDate),
                    CertificationImageIds = FilesOf(a, false), CertificationPdfIds = FilesOf(a, true), CertificationPdfList = pdfs, PdfCertificates = pdfs,
                    CertificationImages = images, CertificationImageUrls = images, a.NoticeDaysUntilExpiration, a.CertifiedBy, a.CertNumber, a.IssuedBy,
                    CertificationStatusId = status, CertificationStatus = status, a.InProcess, IsCourseLocked = a.ELearning ? false : (bool?)null,
                    IsShowLaunchLink = a.ELearning ? status != 1 : (bool?)null, a.ELearning
                };
            }
            object EmployeeJson(HttpContext c, Employee e, bool withCertifications = true) => new
            {
                e.Id, Name = e.FullName, e.FullName, e.CustomUserId, Facility = s.Facility(e.FacilityId)?.Name, e.FacilityId, ImageURI = FileUrl(c, e.PhotoFileId),
                ProfilePictureUrl = FileUrl(c, e.PhotoFileId), ImageId = e.PhotoFileId, e.JobTitle, e.HireDate, BusinessUnitId = s.Facility(e.FacilityId)?.BusinessUnitId ?? 0,
                e.GroupIds, Certifications = withCertifications ? s.EmployeeCredentials.Where(a => a.EmployeeId == e.Id).Select(a => Assignment(c, a)).ToList() : null
            };
            IResult Denied(HttpContext c, int? ownEmployee = null)
            {
                var u = U(c);
                if (!u.Has("Certification")) return Err(403, "Access denied", "The credentials module is off for this user.", 19);
                return u.IsCredentialManager || ownEmployee == u.EmployeeId ? null : Err(403, "Access denied", "Only credential managers may see this.", 19);
            }
            IEnumerable<(Employee E, List<int> Statuses)> Filtered(JsonObject f)
            {
                var facilities = f.Ints("FacilityIds"); var groups = f.Ints("EmployeeGroupIds"); var creds = f.Ints("CredentialIds");
                return s.Employees.Where(e => e.IsActive && (facilities.Count == 0 || facilities.Contains(e.FacilityId)) && (groups.Count == 0 || e.GroupIds.Any(groups.Contains)))
                    .Select(e => (e, s.EmployeeCredentials.Where(a => a.EmployeeId == e.Id && (creds.Count == 0 || creds.Contains(a.CredentialId))).Select(StatusOf).ToList()));
            }

            app.MapGet("/api/CertificationApi", () => Results.Json(s.Credentials.Select(x => new { x.Id, x.Name })));
            app.MapGet("/groups", () => Results.Json(s.Groups.Select(x => new { x.Id, x.Name })));
            app.MapGet("/api/CertifyEmployee", (HttpContext c) => Denied(c) ?? Results.Json(s.Employees.Where(e => e.IsActive).Select(e => EmployeeJson(c, e))));
            app.MapGet("/employeeCredentials", (HttpContext c) => Denied(c) ?? Results.Json(s.EmployeeCredentials.Select(a => Assignment(c, a))));
            app.MapGet("/getselfCertificationInfo", (HttpContext c) => s.Employee(U(c).EmployeeId) is { } e ? Results.Json(EmployeeJson(c, e)) : NotFound("The employee"));
            app.MapGet("/api/CertifyEmployee/GetCertifyEmployee", (HttpContext c, int id) =>
                Denied(c, id) ?? (s.Employee(id) is { } e ? Results.Json(EmployeeJson(c, e)) : NotFound("The employee")));

            app.MapGet("/getUserCredentialFiles", (HttpContext c, int id) =>
            {
                var e = s.Employee(id);
                if (e == null) return NotFound("The employee");
                var files = s.EmployeeCredentials.Where(a => a.EmployeeId == id).SelectMany(a => a.FileIds.Select(f => (a, f))).ToList();
                return Denied(c, id) ?? Results.Json(new
                {
                    UserPhoto = e.PhotoFileId is int p ? Storage(c, p, e.Id) : null,
                    Images = files.Where(x => s.Files.First(f => f.Id == x.f).FileType != "pdf").Select(x => Storage(c, x.f, x.a.Id)),
                    Documents = files.Where(x => s.Files.First(f => f.Id == x.f).FileType == "pdf").Select(x => Storage(c, x.f, x.a.Id))
                });
            });

            app.MapPost("/getAggregatedCredentialData", async (HttpContext c) =>
            {
                var rows = Filtered(await Body(c.Request) ?? new JsonObject()).ToList();
                return Denied(c) ?? Results.Json(new
                {
                    Expired = rows.Count(r => r.Statuses.Contains(3)), Expiring = rows.Count(r => r.Statuses.Contains(2)), Total = rows.Count(r => r.Statuses.Any(x => x is 1 or 2))
                });
            });

            app.MapPost("/getCertifyEmployees", async (HttpContext c) =>
            {
                var b = await Body(c.Request) ?? new JsonObject();
                var status = b.Int("StatusId") ?? 1;
                var rows = Filtered(b).Where(r => status == 1 ? r.Statuses.Any(x => x is 1 or 2) : r.Statuses.Contains(status)).OrderBy(r => r.E.LastName).ToList();
                return Denied(c) ?? Results.Json(new { TotalRecords = rows.Count, Values = Page(rows, b.Int("Page"), ListPageSize).Select(r => EmployeeJson(c, r.E, false)) });
            });

            app.MapPost("/saveEmployeePhoto", async (HttpContext c) =>
            {
                var b = await Body(c.Request);
                var e = s.Employee(b?.Int("Id"));
                if (e == null) return NotFound("The employee");
                var bytes = FromBase64(b.Str("FileData"));
                if (bytes == null || bytes.Length == 0) return Err(400, "Empty file", "The photo has no content.", 10);
                if (Denied(c, e.Id) is { } denied) return denied;
                var mime = b.Str("MimeType") ?? "image/png";
                var f = s.AddFile(U(c).UserName, "employeePhoto", mime.Replace("image/", ""), $"employee-{e.Id}.{mime.Replace("image/", "")}", e.FullName, bytes);
                e.PhotoFileId = f.Id; e.Modified = DateTime.UtcNow;
                return Results.Json(new { f.Id, FileStorageKey = Guid.NewGuid(), FileType = mime, Description = e.FullName, FileName = f.FileName, Url = FileUrl(c, f.Id), UrlStorage = FileUrl(c, f.Id) });
            });

            app.MapPost("/saveCredentialFilter", async (HttpContext c) =>
            {
                var b = await Body(c.Request);
                if (b == null) return Bad("The filter is not JSON.");
                U(c).CredentialFilter = new JsonObject { ["CredentialIds"] = Arr(b.Ints("CredentialIds")), ["FacilityIds"] = Arr(b.Ints("FacilityIds")), ["EmployeeGroupIds"] = Arr(b.Ints("EmployeeGroupIds")) };
                return Results.Json(true);
            });
            app.MapPost("/resetCredentialFilter", (HttpContext c) => { U(c).CredentialFilter = null; return Results.Json(true); });
            app.MapGet("/getCredentialFilterSettings", (HttpContext c) => Results.Json(U(c).CredentialFilter
                ?? new JsonObject { ["CredentialIds"] = new JsonArray(), ["FacilityIds"] = new JsonArray(), ["EmployeeGroupIds"] = new JsonArray() }));

            IResult Training(HttpContext c, int id, bool launch)
            {
                var a = s.EmployeeCredentials.FirstOrDefault(x => x.Id == id);
                if (a == null || !a.ELearning) return NotFound("The e-learning course");
                if (Denied(c, a.EmployeeId) is { } denied) return denied;
                if (launch) a.InProcess = true;
                else if (a.InProcess == true)
                {
                    var today = DateTime.UtcNow.Date;
                    a.InProcess = false; a.Status = null; a.CertifiedDate = today; a.ExpirationDate = a.IsNonExpiring ? null : today.AddYears(1);
                    a.IssuedBy = "E-Learning"; a.CertifiedBy = s.Company.Name; a.CertNumber ??= "EL-" + a.Id;
                }
                var status = StatusOf(a);
                return Results.Json(new
                {
                    Link = launch ? $"{Base(c)}/elearning/{a.Id}" : null, IsCourseLocked = false, a.InProcess, CertificationStatusId = status,
                    IsShowLaunchLink = status != 1, a.IssuedBy, a.CertifiedBy
                });
            }
            app.MapPost("/api/ELearningRegistrationApi/LaunchTraining", (HttpContext c, int id) => Training(c, id, true));
            app.MapPost("/api/ELearningRegistrationApi/GetTrainingResult", (HttpContext c, int id) => Training(c, id, false));
        }

        static DateTimeOffset? Offset(DateTime? d) => d == null ? null : new DateTimeOffset(DateTime.SpecifyKind(d.Value, DateTimeKind.Utc));
        static JsonArray Arr(List<int> ids) => new(ids.Select(i => (JsonNode)i).ToArray());
    }
}
