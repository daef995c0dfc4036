// Stand-in for the app's REST backend: task types, the user's tasks (list, filter, search, page), task details, create/update, status updates, reassignment and log deletion.
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace SafetyProduct.Server
{
    public static partial class BackendServer
    {
        const int TaskPageSize = 10;

        static void MapTasks(WebApplication app, State s)
        {
            object Person(int? id) => id == null ? null : new { Id = id, Name = s.Employee(id)?.FullName };
            bool CanSee(TaskItem t, User u) => t.AssignedTo == u.EmployeeId || t.AssignedBy == u.EmployeeId || u.Role is "Admin" or "Supervisor";
            TaskItem Find(int? id) => s.Tasks.FirstOrDefault(t => t.Id == id);

            app.MapGet("/api/TasksApi", () => Results.Json(s.TaskTypes.Select(t => new { t.Id, t.Name })));

            app.MapPost("/api/tasksapi/loadTasks", async (HttpContext c) =>
            {
                var b = await Body(c.Request); var u = U(c);
                if (b == null) return Bad("The filter is not JSON.");
                var status = b.Int("TaskStatus"); var type = b.Int("TaskTypeId"); var by = b.Int("AssignedBy"); var id = b.Int("TaskId");
                var text = b.Str("SearchText")?.Trim();
                var items = s.Tasks.Where(t => t.AssignedTo == u.EmployeeId
                        && (status == null || t.IsComplete == (status != 0)) && (type == null || t.TaskTypeId == type)
                        && (by == null || t.AssignedBy == by) && (id == null || t.Id == id)
                        && (string.IsNullOrEmpty(text) || t.Id.ToString() == text || (t.Title ?? "").Contains(text, StringComparison.OrdinalIgnoreCase)
                            || (t.Description ?? "").Contains(text, StringComparison.OrdinalIgnoreCase)))
                    .OrderBy(t => t.IsComplete).ThenBy(t => t.DueDate).ThenBy(t => t.Id).ToList();
                return Results.Json(new
                {
                    TotalRecords = items.Count,
                    Values = Page(items, b.Int("Page"), TaskPageSize).Select(t => new
                    {
                        t.Id, t.AssignedBy, UserAssignedByFullName = s.Employee(t.AssignedBy)?.FullName, t.Title, DueDate = new DateTimeOffset(t.DueDate),
                        AssignedDate = new DateTimeOffset(t.CreatedDate), IsComplete = (bool?)t.IsComplete, t.TaskTypeId,
                        IsDueDateInPast = !t.IsComplete && t.DueDate < DateTime.UtcNow.Date
                    })
                });
            });

            app.MapGet("/api/TasksApi/GetTask", (HttpContext c, int id) =>
            {
                var t = Find(id);
                if (t == null || !CanSee(t, U(c))) return Err(404, "Task deleted", "The task was not found.", 3);
                var f = s.Facility(t.FacilityId); var asset = s.Assets.FirstOrDefault(a => a.Id == t.AssetId);
                object Files(System.Collections.Generic.List<int> ids) => ids.Select(i => new { Id = i, ImageURL = FileUrl(c, i), s.Files.FirstOrDefault(x => x.Id == i)?.Description });
                return Results.Json(new
                {
                    t.Id, StatementId = (int?)null, t.Title, t.Description, t.Resolution, AssignedTo = (int?)t.AssignedTo, CreatedBy = (int?)t.AssignedBy,
                    DueDate = new DateTimeOffset(t.DueDate), IsComplete = (bool?)t.IsComplete, CreatedDate = new DateTimeOffset(t.CreatedDate),
                    CompletedDate = t.CompletedDate == null ? (DateTimeOffset?)null : new DateTimeOffset(t.CompletedDate.Value),
                    Docs = new object[0], TaskTypeId = (int?)t.TaskTypeId, t.AuditInstanceId, AssignIncidentId = t.IncidentId, FacilityId = t.FacilityId?.ToString(),
                    IncidentUrl = t.IncidentId == null ? null : $"{Base(c)}/api/ReportSummaryApi/GetSubmittedReportSummary?id={t.IncidentId}",
                    AssignedBy = (int?)t.AssignedBy, AssignedOn = t.CreatedDate, Facility = f?.Name, Location = s.Location(t.LocationId)?.Name,
                    LocationDetails = s.Location(t.LocationId)?.Name, Images = Files(t.ImageIds), t.IssueStatement, t.QuestionName,
                    ActionDescription = t.Description, RiskScore = (int?)null,
                    Asset = asset == null ? null : new
                    {
                        asset.Id, asset.SerialNumber, asset.Description, asset.IsActive, asset.ModelNumber, asset.Manufacturer, asset.AssetCategoryId,
                        AssetCategoryTypeId = s.AssetCategories.FirstOrDefault(x => x.Id == asset.AssetCategoryId)?.AssetCategoryTypeId ?? 0, CompanyId = 1,
                        asset.FacilityId, asset.FacilityLocationId, Location = s.Location(asset.FacilityLocationId)?.Name, asset.Vin, asset.LicensePlateNumber,
                        asset.LicensePlateState, FacilityLocationDetails = s.Location(asset.FacilityLocationId)?.Name, BusinessUnitId = s.Facility(asset.FacilityId)?.BusinessUnitId ?? 0
                    },
                    TaskLogs = t.Logs.OrderByDescending(l => l.Date).Select(l => new
                    {
                        l.Id, l.LogAction, l.Text, UpdatedBy = Person(l.UpdatedBy), UpdatedDateTime = l.Date, AssignedBy = Person(l.AssignedBy),
                        AssignedTo = Person(l.AssignedTo), Images = Files(l.ImageIds)
                    })
                });
            });

            app.MapPut("/updateTask", async (HttpContext c) =>
            {
                var b = await Body(c.Request); var u = U(c);
                if (b == null) return Bad("The task is not JSON.");
                var title = b.Str("Title")?.Trim(); var assignee = b.Int("UserAssignedTo"); var due = b.Date("DueDate");
                if (string.IsNullOrEmpty(title)) return Bad("The task needs a title.");
                if (s.Employee(assignee) is not { IsActive: true }) return Bad("The assignee is not an active employee.");
                if (due == null) return Bad("The task needs a due date.");
                var t = b.Int("Id") is int id and > 0 ? Find(id) : null;
                if (b.Int("Id") is > 0 && (t == null || !CanSee(t, u))) return Err(404, "Task deleted", "The task was not found.", 3);
                var now = DateTime.UtcNow;
                if (t == null)
                {
                    t = new TaskItem { Id = s.NewId(), AssignedBy = u.EmployeeId, AssignedTo = assignee.Value, CreatedDate = now, TaskTypeId = b.Int("TaskTypeId") ?? 8 };
                    t.Logs.Add(new TaskLog { Id = s.NewId(), LogAction = 2, UpdatedBy = u.EmployeeId, AssignedBy = u.EmployeeId, AssignedTo = assignee, Date = now });
                    s.Tasks.Add(t);
                }
                else if (t.AssignedTo != assignee)
                {
                    t.Logs.Add(new TaskLog { Id = s.NewId(), LogAction = 3, UpdatedBy = u.EmployeeId, AssignedBy = u.EmployeeId, AssignedTo = assignee, Date = now });
                    t.AssignedTo = assignee.Value;
                }
                t.Title = title; t.Description = b.Str("Description"); t.DueDate = due.Value; t.Modified = now;
                t.FacilityId = b.Int("FacilityId") ?? t.FacilityId ?? s.Employee(assignee)?.FacilityId;
                return Results.Json(t.Id);
            });

            app.MapPut("/api/TasksApi/UpdateTaskStatus", async (HttpContext c) =>
            {
                var b = await Body(c.Request); var u = U(c);
                var t = Find(b?.Int("TaskId"));
                if (t == null || !CanSee(t, u)) return Err(404, "Task deleted", "The task was not found.", 3);
                if (t.IsComplete) return Bad("The task is already complete.");
                var complete = b.Bool("IsComplete") == true; var text = b.Str("Text"); var images = b.Ints("ImageIds");
                if (string.IsNullOrWhiteSpace(text) && images.Count == 0 && !complete) return Bad("The update needs a text or a photo.");
                var now = DateTime.UtcNow;
                t.Logs.Add(new TaskLog { Id = s.NewId(), LogAction = complete ? 4 : 1, Text = text, UpdatedBy = u.EmployeeId, Date = now, ImageIds = images });
                t.ImageIds.AddRange(images); t.Modified = now;
                if (complete) { t.IsComplete = true; t.CompletedDate = now; t.Resolution = text; }
                return Results.Json(true);
            });

            app.MapPut("/reassignTask", async (HttpContext c) =>
            {
                var b = await Body(c.Request); var u = U(c);
                var t = Find(b?.Int("TaskId"));
                if (t == null || !CanSee(t, u)) return Err(404, "Task deleted", "The task was not found.", 3);
                var to = b.Int("AssignedTo");
                if (s.Employee(to) is not { IsActive: true }) return Bad("The assignee is not an active employee.");
                var now = DateTime.UtcNow;
                t.Logs.Add(new TaskLog { Id = s.NewId(), LogAction = 3, Text = b.Str("Text"), UpdatedBy = u.EmployeeId, AssignedBy = u.EmployeeId, AssignedTo = to, Date = now });
                t.AssignedTo = to.Value; t.AssignedBy = u.EmployeeId; t.Modified = now;
                return Results.Json(true);
            });

            app.MapDelete("/api/TaskLogApi/{logId:int}", (HttpContext c, int logId) =>
            {
                var t = s.Tasks.FirstOrDefault(x => x.Logs.Any(l => l.Id == logId));
                var log = t?.Logs.First(l => l.Id == logId);
                if (log == null) return NotFound("The task update");
                if (log.LogAction != 1 || log.UpdatedBy != U(c).EmployeeId) return Err(403, "Access denied", "Only your own updates can be deleted.", 19);
                t.Logs.Remove(log); t.Modified = DateTime.UtcNow;
                return Results.Json(true);
            });
        }
    }
}
