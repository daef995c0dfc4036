// Stand-in for the app's REST backend: its in-memory state, seeded from seed.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SafetyProduct.Server
{
    public class Named { public int Id; public string Name; }

    public class Company
    {
        public string Name; public bool IsDisabled, EmployeeCombinedName, ContractorReporting, IsMySubmittedReportsEnabled, IsSummaryEnabled;
        public string CustomLogoUrl; public int MaxOpenedForms = 5; public Dictionary<string, string> ReportTypes = new();
    }

    public class User
    {
        public string UserName, Password, Role, LastDevice, MobileVersion, VerifiedPhone;
        public int EmployeeId, ConnectionTypeId = 1, LanguageId = 1;
        public bool IsActive = true, IsRestricted, IsRequirePasswordChange;
        public List<string> Modules = new();
        public List<int> Favorites = new();
        public Dictionary<int, DateTime> FavoriteChanged = new();
        public JsonObject Settings = new(), CredentialFilter;
        public Dictionary<string, string> PhoneCodes = new();
        public DateTime? LastLogin, LastLogout;
        public bool Has(string module) => Modules.Any(m => string.Equals(m, module, StringComparison.OrdinalIgnoreCase));
        public bool IsCredentialManager => Role is "Admin" or "Supervisor" or "SafetyPro";
    }

    public class Location { public int Id; public string Name; public bool IsOther, IsActive = true; }

    public class Facility
    {
        public int Id, BusinessUnitId; public string Name, Address1, City, State, Zip; public bool IsActive = true;
        public List<Location> Locations = new();
    }

    public class Employee
    {
        public int Id, FacilityId; public string FirstName, LastName, CustomUserId, Email, PhoneNumber, JobTitle;
        public DateTime? HireDate; public List<int> GroupIds = new(); public bool IsActive = true; public int? PhotoFileId;
        public DateTime Modified;
        public string FullName => FirstName + " " + LastName;
    }

    public class Contractor { public int Id, WorkTypeId; public string Name; }
    public class AlertType { public int Id; public string Name; public bool SmsEnabled; }
    public class Tag { public int Id; public string Name; public List<int> BusinessUnits = new(); }
    public class AssetCategory { public int Id, AssetCategoryTypeId; public string Name; }

    public class Asset
    {
        public int Id, AssetCategoryId, FacilityId, FacilityLocationId;
        public string SerialNumber, Manufacturer, ModelNumber, Description, Vin, LicensePlateNumber, LicensePlateState;
        public bool IsActive = true; public List<JsonObject> Attributes = new(); public DateTime Modified;
    }

    public class AnswerType
    {
        public int Id, FormatTypeId; public string Name, Mask; public bool IsRequiredOnSave, IsRequiredOnSubmit;
        public int? MaxLength, Digits; public decimal? MinValue, MaxValue;
    }

    public class CheckOption { public int Id; public bool IsActive = true, IsOther; public List<string> Titles = new(); public DateTime Modified; }

    public class SubCategory { public int Id, OrderId; public string Name, Type; }

    public class SeedQuestion
    {
        public int Id, AnswerTypeId, SubCategoryId, Order; public string Text, Unit, AdditionalText;
        public bool IsOther, IsNone, AdditionalOnYes = true;
        public List<string> AssignedTasks; // the photos a photo-list question asks for
    }

    public class FormCategory
    {
        public int Id, Order; public int? WidgetId; public string Name;
        public int? Threshold; // scores at or under it need an action
        public List<SubCategory> SubCategories = new(); public List<SeedQuestion> Questions = new(); public List<string> Scores;
    }

    public class Form
    {
        public int FormId, ActiveFormId, AuditFormTypeId = 1; public string Name, Description; public bool IsActive = true;
        public int? DefaultFacilityId, AssetCategoryId; public List<int> AssignedBusinessUnits = new();
        public List<FormCategory> Categories = new(); public DateTime Modified;
    }

    public class AuditInstance
    {
        public int Id, FormId; public string UserName; public bool IsComplete;
        public DateTime Created, Modified; public DateTime? Completed; public JsonObject Data;
    }

    public class TaskLog { public int Id, LogAction, UpdatedBy; public int? AssignedBy, AssignedTo; public string Text; public DateTime Date; public List<int> ImageIds = new(); }

    public class TaskItem
    {
        public int Id, TaskTypeId, AssignedTo, AssignedBy; public string Title, Description, Resolution, IssueStatement, QuestionName;
        public int? FacilityId, LocationId, AssetId, AuditInstanceId, IncidentId, DueInDays; public bool IsComplete;
        public DateTime DueDate, CreatedDate, Modified; public DateTime? CompletedDate;
        public List<int> ImageIds = new(); public List<TaskLog> Logs = new();
    }

    public class Material
    {
        public int Id; public string Name, Manufacturer, SheetCode, CasNumbers, GroupName; public int? ReviewDaysAgo;
        public List<string> Groups = new(); public List<int> FacilityIds = new(), LocationIds = new();
    }

    public class Document { public int Id; public string Name, Description, FileName; public bool IsPinned; public List<int> TagIds = new(); public int FileId; public DateTime Created; }

    public class Assignment
    {
        public int Id, EmployeeId, CredentialId, NoticeDaysUntilExpiration = 30;
        public int? CertifiedDaysAgo, ExpiresInDays, DueInDays; public DateTime? CertifiedDate, ExpirationDate, DueDate;
        public string CertNumber, IssuedBy, CertifiedBy, Status; public bool ELearning, IsNonExpiring; public bool? InProcess;
        public List<string> Files = new(); public List<int> FileIds = new();
    }

    public class Project { public int Id; public string Name; public bool IsClosed; public List<JsonObject> AssetTemplates = new(); }
    public class Report { public int Id, StatementId, Type; public string UserName; public DateTime Submitted; public JsonObject Data; }
    public class StoredFile { public int Id; public string UserName, Kind, FileType, FileName, Description; public byte[] Content; public DateTime Created; }
    public class Draft { public int Id; public string UserName; public DateTime Created, Modified; public JsonObject Data; }
    public class SdsRequest { public int Id; public string UserName; public DateTime Created; public JsonObject Data; }

    public sealed class State
    {
        public string TokenSecret; public Company Company = new();
        public List<Named> BusinessUnits = new(), Languages = new(), Units = new(), WorkTypes = new(), TaskTypes = new(),
            DocumentTags = new(), Credentials = new(), Groups = new();
        public List<User> Users = new(); public List<Facility> Facilities = new(); public List<Employee> Employees = new();
        public List<Contractor> Contractors = new(); public List<Tag> ObservationTags = new(); public List<AssetCategory> AssetCategories = new();
        public List<Asset> Assets = new(); public List<AnswerType> AnswerTypes = new(); public List<CheckOption> InvolvedOptions = new(), ContributionOptions = new();
        public List<Form> Forms = new(); public List<TaskItem> Tasks = new(); public List<Material> Materials = new();
        public List<Document> Documents = new(); public List<Assignment> EmployeeCredentials = new(); public List<Project> Projects = new();
        public JsonArray SupportedVersions = new(); public List<AlertType> Alerts = new();
        public List<AuditInstance> Instances = new(); public List<int> DeletedInstanceIds = new();
        public List<Report> Reports = new(); public List<StoredFile> Files = new(); public List<Draft> Drafts = new(); public List<SdsRequest> SdsRequests = new();
        int _nextId = 1000;

        public int NewId() => ++_nextId;
        public User UserByName(string name) => Users.FirstOrDefault(u => string.Equals(u.UserName, name, StringComparison.OrdinalIgnoreCase));
        public Employee Employee(int? id) => Employees.FirstOrDefault(e => e.Id == id);
        public Facility Facility(int? id) => Facilities.FirstOrDefault(f => f.Id == id);
        public Location Location(int? id) => Facilities.SelectMany(f => f.Locations).FirstOrDefault(l => l.Id == id);
        public int BusinessUnitOf(User u) => Facility(Employee(u.EmployeeId)?.FacilityId)?.BusinessUnitId ?? 0;

        public StoredFile AddFile(string user, string kind, string type, string name, string description, byte[] content)
        {
            var f = new StoredFile { Id = NewId(), UserName = user, Kind = kind, FileType = type, FileName = name ?? kind + "." + type, Description = description, Content = content, Created = DateTime.UtcNow };
            Files.Add(f);
            return f;
        }

        public static State Load(string path)
        {
            var o = new JsonSerializerOptions { PropertyNameCaseInsensitive = true, IncludeFields = true, ReadCommentHandling = JsonCommentHandling.Skip };
            var s = JsonSerializer.Deserialize<State>(File.ReadAllText(path), o);
            var now = DateTime.UtcNow; var today = now.Date;
            foreach (var e in s.Employees) e.Modified = now;
            foreach (var a in s.Assets) a.Modified = now;
            foreach (var f in s.Forms) f.Modified = now;
            foreach (var c in s.InvolvedOptions.Concat(s.ContributionOptions)) c.Modified = now;
            foreach (var t in s.Tasks)
            {
                t.CreatedDate = today.AddDays(-7); t.DueDate = today.AddDays(t.DueInDays ?? 7); t.Modified = now;
                if (t.IsComplete) t.CompletedDate = today.AddDays(-1);
                if (t.Logs.Count == 0) t.Logs.Add(new TaskLog { Id = s.NewId(), LogAction = 2, UpdatedBy = t.AssignedBy, AssignedBy = t.AssignedBy, AssignedTo = t.AssignedTo, Date = t.CreatedDate });
            }
            foreach (var a in s.EmployeeCredentials)
            {
                if (a.CertifiedDaysAgo != null) a.CertifiedDate = today.AddDays(-a.CertifiedDaysAgo.Value);
                if (a.ExpiresInDays != null) a.ExpirationDate = today.AddDays(a.ExpiresInDays.Value);
                if (a.DueInDays != null) a.DueDate = today.AddDays(a.DueInDays.Value);
                foreach (var name in a.Files)
                    a.FileIds.Add(s.AddFile(null, "credential", Path.GetExtension(name).TrimStart('.'), name, name, Content.For(name)).Id);
            }
            foreach (var d in s.Documents)
            {
                d.Created = today.AddDays(-d.Id);
                d.FileId = s.AddFile(null, "document", Path.GetExtension(d.FileName).TrimStart('.'), d.FileName, d.Name, Content.For(d.FileName, d.Description)).Id;
            }
            return s;
        }
    }

    public static class Content
    {
        static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==");

        public static byte[] For(string fileName, string text = null)
        {
            if (fileName.EndsWith(".png", StringComparison.OrdinalIgnoreCase)) return Png;
            var body = (text ?? fileName).Replace("(", "").Replace(")", "");
            var stream = $"BT /F1 12 Tf 72 720 Td ({body}) Tj ET";
            return System.Text.Encoding.ASCII.GetBytes(
                "%PDF-1.4\n1 0 obj<</Type/Catalog/Pages 2 0 R>>endobj\n2 0 obj<</Type/Pages/Kids[3 0 R]/Count 1>>endobj\n" +
                "3 0 obj<</Type/Page/Parent 2 0 R/MediaBox[0 0 612 792]/Contents 4 0 R/Resources<</Font<</F1 5 0 R>>>>>>endobj\n" +
                $"4 0 obj<</Length {stream.Length}>>stream\n{stream}\nendstream endobj\n5 0 obj<</Type/Font/Subtype/Type1/BaseFont/Helvetica>>endobj\ntrailer<</Root 1 0 R>>\n%%EOF\n");
        }
    }
}
