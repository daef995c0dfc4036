// Stand-in for the app's REST backend: company master data for the pickers and the paged sync.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace SafetyProduct.Server
{
    public static partial class BackendServer
    {
        const int SyncPageSize = 20;

        static void MapPickers(WebApplication app, State s)
        {
            object Fac(Facility f) => new { f.Id, f.Name, f.BusinessUnitId, CompanyId = 1, f.Address1, f.City, f.State, f.Zip, f.IsActive };
            object Emp(Employee e) => new
            {
                e.Id, e.FirstName, e.LastName, e.CustomUserId, e.FacilityId, BusinessUnitId = s.Facility(e.FacilityId)?.BusinessUnitId ?? 0,
                CompanyId = 1, e.Email, e.PhoneNumber, isActive = e.IsActive, isRestricted = false, FacilityName = s.Facility(e.FacilityId)?.Name
            };

            app.MapGet("/api/MobileFacility/GetFacilityList", () => Results.Json(s.Facilities.Where(f => f.IsActive).OrderBy(f => f.Name).Select(Fac)));
            app.MapGet("/api/mobilelocation", () => Results.Json(s.Facilities.Where(f => f.IsActive).SelectMany(f => f.Locations.Where(l => l.IsActive)
                .Select(l => new { ID = l.Id, l.Name, FacilityID = f.Id, FacilitiesLocationId = l.Id, l.IsOther }))));
            app.MapGet("/api/mobile/GetEmployeeList", () => Results.Json(s.Employees.Where(e => e.IsActive).OrderBy(e => e.LastName).Select(Emp)));

            app.MapGet("/getAllEmployeesByPage", (HttpRequest r, int? page) =>
            {
                var since = Since(r);
                var items = s.Employees.Where(e => since == null ? e.IsActive : e.Modified >= since).OrderBy(e => e.Id).ToList();
                return Results.Json(new { TotalRecords = items.Count, Values = Page(items, page, SyncPageSize).Select(Emp) });
            });

            app.MapGet("/api/MobileContractor", () => Results.Json(s.Contractors.OrderBy(c => c.Name).Select(c => new
            {
                c.Id, c.Name, c.WorkTypeId, WorkTypeName = s.WorkTypes.FirstOrDefault(w => w.Id == c.WorkTypeId)?.Name
            })));
            app.MapGet("/api/hazmatunitapi", () => Results.Json(s.Units.Select(u => new { ID = u.Id, u.Name })));
            app.MapGet("/GetUnits", () => Results.Json(s.Units.Select(u => new { u.Id, u.Name })));

            app.MapGet("/api/ObservationTagsApi", (HttpContext c) =>
            {
                var bu = s.BusinessUnitOf(U(c));
                return Results.Json(s.ObservationTags.Where(t => t.BusinessUnits.Count == 0 || t.BusinessUnits.Contains(bu)).OrderBy(t => t.Name)
                    .Select(t => new { t.Id, t.Name, t.BusinessUnits }));
            });

            app.MapGet("/getAssetCategories", () => Results.Json(s.AssetCategories.Select(a => new { a.Id, a.Name, CompanyId = 1, a.AssetCategoryTypeId })));

            app.MapGet("/GetAnswerTypes", () => Results.Json(s.AnswerTypes));

            app.MapGet("/getAllAssetsByPage", (HttpRequest r, int? page) =>
            {
                var since = Since(r);
                var items = s.Assets.Where(a => since == null ? a.IsActive : a.Modified >= since).OrderBy(a => a.Id).ToList();
                return Results.Json(new { TotalRecords = items.Count, Values = Page(items, page, SyncPageSize).Select(a => AssetJson(s, a)) });
            });

            app.MapGet("/getInactiveAssetIds", (HttpRequest r) =>
            {
                var since = Since(r);
                var ids = s.Assets.Where(a => !a.IsActive && (since == null || a.Modified >= since)).Select(a => a.Id).ToList();
                return Results.Json(new { TotalRecords = ids.Count, Values = ids });
            });

            app.MapGet("/getAssetAttributeData", (int id) => s.Assets.FirstOrDefault(a => a.Id == id) is { } a
                ? Results.Json(a.Attributes) : NotFound("The asset"));

            IResult Options(HttpRequest r, List<CheckOption> options)
            {
                var since = Since(r);
                var items = options.Where(o => since == null ? o.IsActive : o.Modified >= since).ToList();
                return Results.Json(new
                {
                    TotalRecords = items.Count,
                    Values = items.Select(o => new { o.Id, o.IsActive, IsOther = o.IsOther ? true : (bool?)null, Titles = o.Titles.Select((t, i) => new { Id = i + 1, Name = t }) })
                });
            }
            app.MapGet("/getInvolvedWorkingSituationOptions", (HttpRequest r) => Options(r, s.InvolvedOptions));
            app.MapGet("/getContributionOptions", (HttpRequest r) => Options(r, s.ContributionOptions));
        }

        internal static object AssetJson(State s, Asset a)
        {
            var f = s.Facility(a.FacilityId);
            return new
            {
                ID = a.Id, a.SerialNumber, a.Description, a.IsActive, DateAcquired = new DateTimeOffset(2020, 1, 15, 0, 0, 0, TimeSpan.Zero), a.Vin,
                a.LicensePlateNumber, a.LicensePlateState, AssetCategoryTypeId = s.AssetCategories.FirstOrDefault(c => c.Id == a.AssetCategoryId)?.AssetCategoryTypeId ?? 0,
                a.ModelNumber, a.Manufacturer, a.AssetCategoryId, CompanyId = 1, a.FacilityId, a.FacilityLocationId,
                Location = s.Location(a.FacilityLocationId)?.Name, AssetAttributeDataModels = a.Attributes, BusinessUnitId = f?.BusinessUnitId ?? 0
            };
        }
    }
}
