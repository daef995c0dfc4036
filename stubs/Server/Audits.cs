// Stand-in for the app's REST backend: inspection forms, favourites, saved/submitted inspection instances, inspection images and signatures.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace SafetyProduct.Server
{
    public static partial class BackendServer
    {
        // Wire numbers of the app's audit enums (FormatTypes come from answerTypes[].formatTypeId in the seed).
        public static readonly string[] SubCategoryTypes = { "None", "FormattedAnswer", "YesNo", "YesNoWithAdditionalText", "EployeeList", "PersonnelAssignment",
            "PhotoList", "Signature", "OneToFive", "CheckQuestionsWithNone", "Weather", "SoilConditions", "Procedure", "ContractorCompletionStatus", "MultiAssetSelection" };
        public static readonly string[] UnitTypes = { "Undefined", "Celsius", "Fahrenheit", "Percentage", "Days" };
        static readonly JsonSerializerOptions WireOptions = new() { IncludeFields = true, DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull };

        static JsonObject Node(object o) => JsonNode.Parse(JsonSerializer.Serialize(o, WireOptions), NodeOptions) as JsonObject;

        static void MapAudits(WebApplication app, State s)
        {
            Form ByActive(int? id) => s.Forms.FirstOrDefault(f => f.ActiveFormId == id) ?? s.Forms.FirstOrDefault(f => f.FormId == id);
            AuditInstance Mine(HttpContext c, int id) => s.Instances.FirstOrDefault(i => i.Id == id && i.UserName == U(c).UserName);

            app.MapGet("/getAllFormsByPage", (HttpContext c, int? page) =>
            {
                var u = U(c); var since = Since(c.Request);
                // forms of every business unit: the app filters by its own
                var items = s.Forms.Where(f => f.IsActive && (since == null || f.Modified >= since || u.FavoriteChanged.GetValueOrDefault(f.FormId) >= since))
                    .OrderBy(f => f.FormId).ToList();
                return Results.Json(new { TotalRecords = items.Count, Values = Page(items, page, SyncPageSize).Select(f => FormJson(s, f, u)) });
            });

            app.MapGet("/getInActiveForms", () => Results.Json(Ids(s.Forms.Where(f => !f.IsActive).Select(f => f.FormId))));
            app.MapGet("/getDeletedInstanceForms", () => Results.Json(Ids(s.DeletedInstanceIds)));

            app.MapGet("/getAllSavedByCurrentUserByPage", (HttpContext c, int? page) =>
            {
                var items = s.Instances.Where(i => i.UserName == U(c).UserName && !i.IsComplete).OrderByDescending(i => i.Modified).ToList();
                return Results.Json(new { TotalRecords = items.Count, Values = Page(items, page, SyncPageSize).Select(i => InstanceJson(s, i, U(c))) });
            });

            app.MapGet("/api/audit/{id:int}", (HttpContext c, int id) =>
                s.Forms.FirstOrDefault(f => f.FormId == id) is { } f && f.IsActive ? Results.Json(FormJson(s, f, U(c))) : NotFound("The form"));

            app.MapPut("/api/audit", async (HttpContext c) =>
            {
                var b = await Body(c.Request); var u = U(c);
                var form = s.Forms.FirstOrDefault(f => f.FormId == b?.Int("FormId"));
                if (form == null) return NotFound("The form");
                u.Favorites.Remove(form.FormId);
                if (b.Bool("IsFavorite") == true) u.Favorites.Add(form.FormId);
                u.FavoriteChanged[form.FormId] = DateTime.UtcNow;
                return Results.Json(true);
            });

            app.MapGet("/getCountOfOpenedForms", (HttpContext c) => Results.Json(new
            {
                OpenedFormsCount = s.Instances.Count(i => i.UserName == U(c).UserName && !i.IsComplete), MaxOpenedForms = s.Company.MaxOpenedForms
            }));

            app.MapGet("/api/auditinstance/{id:int}", (HttpContext c, int id) =>
                Mine(c, id) is { } i ? Results.Json(InstanceJson(s, i, U(c))) : NotFound("The inspection"));

            app.MapDelete("/api/auditinstance/remove", (HttpContext c, int instanceId) =>
            {
                var i = Mine(c, instanceId);
                if (i == null) return NotFound("The inspection");
                if (i.IsComplete) return Err(400, "Completed form", "A submitted inspection cannot be deleted.", 31);
                s.Instances.Remove(i); s.DeletedInstanceIds.Add(i.Id);
                return Results.Json(new { Error = "" });
            });

            async Task<IResult> Save(HttpContext c, bool isNew)
            {
                var b = await Body(c.Request); var u = U(c);
                if (b == null) return Bad("The inspection is not JSON.");
                if (!u.IsActive) return Err(400, "Account inactive", "This account is no longer active.", 6);
                var form = ByActive(b.Int("ActiveFormId"));
                if (form == null || !form.IsActive) return Err(400, "Form deleted", "The form no longer exists.", 2);
                var facility = b.Int("FacilityID");
                if (facility != null && facility != 0 && s.Facility(facility) is not { IsActive: true }) return Err(400, "Inactive facility", "The facility is not active.", 24);
                AuditInstance inst;
                if (isNew)
                {
                    if (b.Bool("IsComplete") != true && s.Instances.Count(i => i.UserName == u.UserName && !i.IsComplete) >= s.Company.MaxOpenedForms)
                        return Err(400, "Too many open forms", "The limit of open inspections is reached.", 8);
                    inst = new AuditInstance { Id = s.NewId(), FormId = form.FormId, UserName = u.UserName, Created = DateTime.UtcNow };
                    s.Instances.Add(inst);
                }
                else
                {
                    inst = Mine(c, b.Int("InstanceID") ?? 0);
                    if (inst == null) return s.DeletedInstanceIds.Contains(b.Int("InstanceID") ?? 0) ? Err(400, "Form deleted", "The inspection was deleted.", 2) : NotFound("The inspection");
                    if (inst.IsComplete) return Err(400, "Form completed", "The inspection was already submitted.", 7);
                }
                inst.Data = b; inst.Modified = DateTime.UtcNow;
                if (b.Bool("IsComplete") == true)
                {
                    inst.IsComplete = true; inst.Completed = inst.Modified;
                    AddFailTasks(s, form, inst, u);
                }
                return Results.Json(inst.Id);
            }
            app.MapPost("/api/auditinstance", async (HttpContext c) => { return await Save(c, true); });
            app.MapPut("/api/auditinstance", async (HttpContext c) => { return await Save(c, false); });

            app.MapPost("/api/auditimage", async (HttpContext c) =>
            {
                var b = await Body(c.Request);
                var bytes = FromBase64(b?.Str("Content"));
                if (bytes == null || bytes.Length == 0) return Results.Json(new { Id = 0, Error = "The image has no content." });
                var f = s.AddFile(U(c).UserName, "audit", b.Str("FileType") ?? "image/png", null, b.Str("Description"), bytes);
                return Results.Json(new { f.Id, Error = "", FileStorageKey = f.Id.ToString(), f.FileType, f.Description });
            });

            app.MapGet("/api/auditimage", ([FromQuery] int[] ids) => Results.Json(ids.Select(id => s.Files.FirstOrDefault(f => f.Id == id)).Where(f => f != null)
                .Select(f => new { f.Id, Error = "", Content = Convert.ToBase64String(f.Content), FileStorageKey = f.Id.ToString(), f.FileType, f.Description })));

            app.MapPost("/uploadSignatureFile", async (HttpContext c) =>
            {
                var b = await Body(c.Request);
                var bytes = FromBase64(b?.Str("Data"));
                if (bytes == null || bytes.Length == 0) return Err(400, "Empty file", "The signature has no content.", 10);
                return Results.Json(s.AddFile(U(c).UserName, "signature", "png", null, b.Str("Folder"), bytes).Id);
            });

            app.MapGet("/GetProjects", () => Results.Json(s.Projects.Select(p => new { p.Id, p.Name, p.IsClosed, p.AssetTemplates })));
        }

        static object Ids(IEnumerable<int> ids) { var l = ids.ToList(); return new { TotalRecords = l.Count, Values = l }; }

        static IEnumerable<object> Scores(FormCategory c) =>
            (c.Scores ?? new List<string>()).Select((label, i) => new { Id = c.Id * 100 + i + 1, FormCategoryId = c.Id, ScoreValue = i + 1, ScoreLabel = label, SubCategoryId = 0 }).ToList();

        internal static JsonObject FormJson(State s, Form f, User u)
        {
            var types = s.AnswerTypes.ToDictionary(a => a.Id);
            return Node(new
            {
                f.FormId, f.ActiveFormId, InstanceId = 0, IsFavorite = u.Favorites.Contains(f.FormId), UserId = u.EmployeeId, f.Name, f.Description,
                IsComplete = false, f.AssignedBusinessUnits, CreatedDate = DateTime.UtcNow, f.AuditFormTypeId, f.AssetCategoryId, f.DefaultFacilityId,
                ImageIds = new int[0],
                Categories = f.Categories.OrderBy(c => c.Order).Select(c => new
                {
                    CategoryId = c.Id, c.Name, c.Order, c.WidgetId,
                    SubCategories = c.SubCategories.Select(sc => new { sc.Id, sc.Name, WidgetId = sc.Type switch { "Procedure" => 5, "MultiAssetSelection" => 2, _ => 1 }, sc.OrderId }), // the widget kind (AuditWidgetType)
                    Scores = Scores(c),
                    Questions = c.Questions.OrderBy(q => q.Order).Select(q =>
                    {
                        var at = types.GetValueOrDefault(q.AnswerTypeId) ?? new AnswerType();
                        var sub = Array.IndexOf(SubCategoryTypes, c.SubCategories.FirstOrDefault(x => x.Id == q.SubCategoryId)?.Type ?? "FormattedAnswer");
                        var unit = Math.Max(0, Array.IndexOf(UnitTypes, q.Unit ?? "Undefined"));
                        return new
                        {
                            QuestionId = q.Id, ID = q.Id, CategoryID = c.Id, q.Text, QuestionText = q.Text, q.Order, q.AnswerTypeId, AnswerType = at.FormatTypeId,
                            q.SubCategoryId, SubCategoryTypeId = sub, SubCategoryType = sub, UnitTypeId = unit, UnitType = unit, q.IsOther, q.IsNone,
                            Scores = c.Scores == null ? null : Scores(c), c.Threshold, q.AssignedTasks,
                            AnswerTypeModelForValidation = at,
                            AdditionalQuestions = q.AdditionalText == null ? new object[0] : new object[]
                            {
                                new { AdditionalQuestion = new { Text = q.AdditionalText, QuestionText = q.AdditionalText }, DisplayOnYes = q.AdditionalOnYes, DisplayOnNo = !q.AdditionalOnYes }
                            }
                        };
                    })
                })
            });
        }

        internal static JsonObject InstanceJson(State s, AuditInstance i, User u)
        {
            var o = FormJson(s, s.Forms.First(f => f.FormId == i.FormId), u);
            foreach (var kv in i.Data.Where(kv => kv.Key is not ("Questions" or "InstanceID" or "ActiveFormId" or "UserID" or "TrackingID" or "FacilityID")).ToList())
                o[kv.Key] = kv.Value?.DeepClone();
            o["InstanceId"] = i.Id; o["IsComplete"] = i.IsComplete; o["Tracking"] = i.Data.Str("TrackingID"); o["CreatedDate"] = i.Created;
            o["FacilityId"] = i.Data.Str("FacilityID");
            var answers = (i.Data["Questions"] as JsonArray)?.OfType<JsonObject>().ToDictionary(q => q.Int("QuestionId") ?? 0) ?? new();
            foreach (var q in o["Categories"].AsArray().SelectMany(c => c["Questions"].AsArray()).OfType<JsonObject>())
                if (answers.TryGetValue(q.Int("QuestionId") ?? 0, out var a))
                    foreach (var kv in a.Where(kv => kv.Key != "QuestionId" && kv.Value != null).ToList())
                        q[kv.Key] = kv.Value?.DeepClone();
            return o;
        }

        static void AddFailTasks(State s, Form form, AuditInstance inst, User u)
        {
            var questions = form.Categories.SelectMany(c => c.Questions).ToDictionary(q => q.Id);
            foreach (var a in (inst.Data["Questions"] as JsonArray)?.OfType<JsonObject>() ?? Enumerable.Empty<JsonObject>())
            {
                var isScore = a.Int("ScoreId") != null;
                if ((a.Str("Answer") != "Fail" && !isScore) || a.Int("AssignedToId") is not int assignee || s.Employee(assignee) == null) continue;
                var name = questions.GetValueOrDefault(a.Int("QuestionId") ?? 0)?.Text;
                s.Tasks.Add(new TaskItem
                {
                    Id = s.NewId(), TaskTypeId = isScore ? 6 : 5, Title = name, Description = a.Str("Problem"), IssueStatement = a.Str("Problem"), QuestionName = name,
                    AssignedTo = assignee, AssignedBy = u.EmployeeId, AuditInstanceId = inst.Id, FacilityId = inst.Data.Int("FacilityID"),
                    LocationId = inst.Data.Int("FacilitiesLocationId"), AssetId = inst.Data.Int("AssetId"), CreatedDate = DateTime.UtcNow, Modified = DateTime.UtcNow,
                    DueDate = ParseDate(a.Str("DueDate")) ?? DateTime.UtcNow.Date.AddDays(7), ImageIds = a.Ints("ImageIds"),
                    Logs = { new TaskLog { Id = s.NewId(), LogAction = 2, UpdatedBy = u.EmployeeId, AssignedBy = u.EmployeeId, AssignedTo = assignee, Date = DateTime.UtcNow } }
                });
            }
        }
    }
}
