/*
 * Declares local storage for certification data: reading certificates and employee groups, and
 * saving certificates, certified employees and employee groups. Reads return data with a status,
 * while saves return only a status.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SafetyProduct.Models.DomainModels.CertificationManagement;
using SafetyProduct.Models.UserSettings;

namespace SafetyProduct.Contracts.Repositories
{
    public interface ICertificationManagementRepository
    {
        Task<IDbResponseData<List<CertificateModel>>> GetAllCertificatesAsync();
        Task<IDbResponseData<List<NameApiModel>>> GetAllCertifiedEmployeesGroupsAsync();
        Task<IDbResponse> SaveCertificatesAsync(IEnumerable<CertificateModel> certificateModels);
        Task<IDbResponse> SaveEmployeesAsync(IEnumerable<CertifiedEmployeeModel> employeesModels);
        Task<IDbResponse> SaveEmployeesGroupsAsync(IEnumerable<NameApiModel> employeesGroupsModels);
    }
}
