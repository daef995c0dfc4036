// Stand-in for the app's REST backend: sign-in status, claims, company and user settings, password and phone verification.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace SafetyProduct.Server
{
    public static partial class BackendServer
    {
        static void MapAccount(WebApplication app, State s)
        {
            app.MapGet("/userInfo", (HttpContext c) =>
            {
                var u = U(c); var e = s.Employee(u.EmployeeId);
                return Results.Json(new { isActive = u.IsActive, isRestricted = u.IsRestricted, email = e?.Email ?? u.UserName, isRequirePasswordChange = u.IsRequirePasswordChange, fullName = e?.FullName ?? u.UserName });
            });

            app.MapPost("/api/LoginApi/Login", async (HttpContext c) =>
            {
                var b = await Body(c.Request) ?? new JsonObject(); var u = U(c);
                u.LastDevice = b.Str("DeviceType"); u.MobileVersion = b.Str("MobileVersion"); u.LastLogin = DateTime.UtcNow;
                return Results.Json(u.EmployeeId);
            });

            app.MapGet("/api/mobilelogout", (HttpContext c) => { U(c).LastLogout = DateTime.UtcNow; return Results.Json(true); });

            app.MapPost("/changePassword", async (HttpContext c) =>
            {
                var b = await Body(c.Request); var u = U(c);
                if (b == null) return Bad("The request body is not JSON.");
                var current = b.Str("CurrentPassword"); var next = b.Str("NewPassword");
                if (current != u.Password) return Err(400, "Wrong password", "The current password is not correct.", 15);
                if (string.IsNullOrWhiteSpace(next) || next.Length < 8) return Bad("The new password must have at least 8 characters.");
                if (next != b.Str("VerifyNewPassword")) return Bad("The new passwords do not match.");
                if (next == current) return Bad("The new password must differ from the current one.");
                u.Password = next; u.IsRequirePasswordChange = false;
                return Results.Json(u.EmployeeId);
            });

            app.MapGet("/APIMobileVersion/GetSupportedVersions", () => Results.Json(s.SupportedVersions));

            app.MapGet("/api/claims", (HttpContext c) =>
            {
                var u = U(c); var e = s.Employee(u.EmployeeId);
                return Results.Json(new
                {
                    UserId = u.EmployeeId, UserName = e?.FullName ?? u.UserName, Email = e?.Email ?? u.UserName, u.ConnectionTypeId,
                    Roles = new[] { u.Role }, IsAdmin = u.Role == "Admin", IsSupervisor = u.Role == "Supervisor", IsSafetyPro = u.Role == "SafetyPro",
                    IsCertificationAdmin = u.Role == "Admin", IsCertificationAdminOrSuperVisorOrSafetyPro = u.IsCredentialManager,
                    IsIncidentEnabled = u.Has("Incident"), IsAuditModuleEnabled = u.Has("Audit"), IsCertificationManagementEnabled = u.Has("Certification"),
                    IsElearningEnabled = u.Has("Elearning"), IsSDSEnabled = u.Has("SDS"), IsDocumentModuleEnabled = u.Has("Document"),
                    IsStructuralAssetsEnabled = u.Has("StructuralAssets"), IsSIFReportFlagEnabled = u.Has("SIFReportFlag"),
                    IsSecuritySocialConcernEnabled = u.Has("SecuritySocialConcern"), BusinessUnitId = s.BusinessUnitOf(u)
                });
            });

            app.MapGet("/companySettings", (HttpContext c) =>
            {
                var u = U(c); var bu = s.BusinessUnitOf(u); var co = s.Company;
                return Results.Json(new
                {
                    CompanyName = co.Name, BusinessName = s.BusinessUnits.FirstOrDefault(b => b.Id == bu)?.Name, BusinessUnitId = bu,
                    FacilityId = s.Employee(u.EmployeeId)?.FacilityId ?? 0, co.EmployeeCombinedName, co.ContractorReporting,
                    co.IsMySubmittedReportsEnabled, co.IsSummaryEnabled, co.CustomLogoUrl, co.IsDisabled
                });
            });

            app.MapGet("/userSettings", (HttpContext c) =>
            {
                var u = U(c); var o = (JsonObject)u.Settings.DeepClone();
                o["LanguageId"] = u.LanguageId;
                o["Languages"] = new JsonArray(s.Languages.Select(l => (JsonNode)new JsonObject { ["Id"] = l.Id, ["Name"] = l.Name }).ToArray());
                o["PhoneNumber"] ??= s.Employee(u.EmployeeId)?.PhoneNumber;
                var bu = s.BusinessUnitOf(u);
                o["Alerts"] ??= new JsonArray(s.Alerts.Select(a => (JsonNode)new JsonObject
                {
                    ["Id"] = a.Id, ["AlertName"] = a.Name, ["IsEmail"] = true, ["IsText"] = false, ["SMSAlertEnabled"] = a.SmsEnabled,
                    ["Settings"] = new JsonArray(s.Facilities.Where(f => f.BusinessUnitId == bu).Select(f => (JsonNode)new JsonObject { ["FacilityId"] = f.Id, ["Name"] = f.Name, ["Status"] = true }).ToArray())
                }).ToArray());
                return Results.Json(o);
            });

            app.MapPost("/userSettings", async (HttpContext c) =>
            {
                var b = await Body(c.Request); var u = U(c);
                if (b == null) return Bad("The request body is not JSON.");
                if (b.Int("LanguageId") is int lang)
                {
                    if (s.Languages.All(l => l.Id != lang)) return Bad("Unknown language.");
                    u.LanguageId = lang;
                }
                foreach (var kv in b.ToList().Where(kv => kv.Key is not ("LanguageId" or "Languages")))
                    u.Settings[kv.Key] = kv.Value?.DeepClone();
                var verified = u.VerifiedPhone != null && "+" + new string((u.Settings.Str("PhoneNumber") ?? "").Where(char.IsDigit).ToArray()) == u.VerifiedPhone;
                u.Settings["IsPhoneVerified"] = verified;
                u.Settings["IsEnableTextMessage"] = verified && u.Settings.Bool("IsEnableTextMessage") == true;
                return Results.Json(true);
            });

            app.MapPost("/userSettings/language/{languageId:int}", (HttpContext c, int languageId) =>
            {
                if (s.Languages.All(l => l.Id != languageId)) return Bad("Unknown language.");
                U(c).LanguageId = languageId;
                return Results.Json(true);
            });

            app.MapPost("/sendCode", async (HttpContext c) =>
            {
                var b = await Body(c.Request); var u = U(c);
                var phone = Phone(b);
                if (phone == null) return Err(400, "Phone required", "A phone number is required.", 37);
                if (b.Bool("isResendCode") != true || !u.PhoneCodes.ContainsKey(phone))
                    u.PhoneCodes[phone] = RandomNumberGenerator.GetInt32(0, 1_000_000).ToString("D6");
                Console.WriteLine($"[server] code for {phone} : {u.PhoneCodes[phone]}");
                return Results.Json(true);
            });

            app.MapPost("/validateCode", async (HttpContext c) =>
            {
                var b = await Body(c.Request); var u = U(c);
                var phone = Phone(b);
                if (phone == null || !u.PhoneCodes.TryGetValue(phone, out var code)) return Err(400, "Invalid code", "No code was sent to this number.", 16);
                if (b.Str("code")?.Trim() != code) return Err(400, "Invalid code", "The code is not correct.", 17);
                u.PhoneCodes.Remove(phone);
                u.VerifiedPhone = phone; u.Settings["PhoneNumber"] = phone; u.Settings["IsPhoneVerified"] = true; u.Settings["IsoCountryCode"] = b.Str("isoCountryCode");
                return Results.Json(true);
            });
        }

        static string Phone(JsonObject b)
        {
            var digits = new string((b?.Str("phoneNumber") ?? "").Where(char.IsDigit).ToArray());
            if (digits.Length < 4) return null;
            return "+" + new string((b.Str("countryCode") ?? "").Where(char.IsDigit).ToArray()) + digits;
        }
    }
}
