using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IsoNames;
using SafetyProduct.Contracts.Repositories;
using SafetyProduct.Data.Mappers.CertificationManagement;
using SafetyProduct.Data.Repositories.ConnectionLocators;
using SafetyProduct.Models.DbModels.CertificationManagement;
using SafetyProduct.Models.DomainModels.CertificationManagement;
using SafetyProduct.Models.UserSettings;
using SQLiteNetExtensionsAsync.Extensions;

namespace SafetyProduct.Data.Local.Repositories.CertificationManagement
{
    public class CertificationManagementRepository : BaseRepository<MainRepositoryConnectionLocator>, ICertificationManagementRepository
    {
        public CertificationManagementRepository(MainRepositoryConnectionLocator locator) : base(locator)
        {
        }

        public async Task<IDbResponseData<List<CertificateModel>>> GetAllCertificatesAsync()
        {
            var ids = await GetAll<CertificateModelDb>();
            // When the read returns no data, the null-conditional chain yields null, which is
            // passed on as the mapped data.
            return
                MapResponseDataToDomain<List<CertificateModel>, List<CertificateModelDb>>(ids,
                    ids.Data?.Select(d => d?.ToDomain()).OrderBy(c => c.Name).ToList());
        }

        public async Task<IDbResponseData<List<CertifiedEmployeeModel>>> GetAllCertifiedEmployeesAsync()
        {
            var empResp = await GetAll<CertifiedEmployeeModelDb>();
            // A failed read keeps its status but carries an empty list rather than null.
            if (empResp.ResponseStatus != EDbResponseStatus.Ok)
                return MapResponseDataToDomain<List<CertifiedEmployeeModel>, List<CertifiedEmployeeModelDb>>(empResp,
                    new List<CertifiedEmployeeModel>());
            var domainEmployees = empResp.Data?.Select(d => d?.ToDomain()).OrderBy(d => d.Name).ToList();

            // Loads all assignments once, with child relations, and filters them per employee in
            // memory.
            var assignCertResp = await Connection.GetAllWithChildrenAsync<AssignCertificationModelDb>();
            foreach (var emp in domainEmployees)
            {
                var certs = assignCertResp?.Where(c => c.EmployeeId == emp.Id).ToList();
                emp.Certifications = certs?.Select(ac => ac?.ToDomain()).ToList();
            }

            // An empty table is reported as NotFound even though the read succeeded.
            return domainEmployees.Any()
                ? new DbResponseData<List<CertifiedEmployeeModel>>(domainEmployees, EDbResponseStatus.Ok)
                : new DbResponseData<List<CertifiedEmployeeModel>>(domainEmployees, EDbResponseStatus.NotFound);
        }

        public async Task<IDbResponseData<List<NameApiModel>>> GetAllCertifiedEmployeesGroupsAsync()
        { 
            var res = await GetAll<NameApiModelDb>();
            // Returns null instead of a response object when no data was read, so callers must
            // check for null.
            return res.Data == null ? null : MapResponseDataToDomain<List<NameApiModel>, List<NameApiModelDb>>(
            res,
            res.Data?.Select(d => d?.ToDomain()).OrderBy(c => c.Name).ToList()); 
        }

        public Task<IDbResponse> SaveCertificatesAsync(IEnumerable<CertificateModel> certificateModels)
        {
            return ResetTableAsync(certificateModels?.Select(c => c?.ToDatabase()));
        }

        public async Task<IDbResponse> SaveEmployeesAsync(IEnumerable<CertifiedEmployeeModel> employeesModels)
        {
            // Materialized once because the sequence is enumerated twice below.
            var certifiedEmployeeModels = employeesModels.ToList();

            var empResp = await ResetTableAsync(certifiedEmployeeModels.Select(e => e.ToDatabase()));

            // Assignments are flattened with their employee's Id: two employees holding 2 and 1
            // certifications give 2 employee rows and 3 assignment rows.
            var assignResp = await ResetTableAsync(certifiedEmployeeModels.SelectMany(e => e.Certifications.Select(c => c.ToDatabase(e.Id))));

            // An assignment failure takes precedence; the employee result is returned only when
            // the assignments saved Ok.
            if (assignResp.ResponseStatus != EDbResponseStatus.Ok)
                return assignResp;
            

            return empResp;
        }

        public Task<IDbResponse> SaveEmployeesGroupsAsync(IEnumerable<NameApiModel> employeesGroupsModels)
        {
            return ResetTableAsync(employeesGroupsModels.Select(c => c?.ToDatabase()));
        }
    }
}
