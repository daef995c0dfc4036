/*
 * Declares remote calls for certification management: fetching certificates, certified employees,
 * employee groups, full certificate data and a user's files and images, plus uploading a profile
 * picture as an encoded image string. Filtered queries take either a backend filter model or local
 * filter settings. All calls but GetCertifyEmployeesAsync wrap their result in IResponseData; that
 * one returns a bare list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SafetyProduct.Data.WebServices.Response_Objects;
using SafetyProduct.Models.Credentials;
using SafetyProduct.Models.DomainModels.CertificationManagement;
using SafetyProduct.Models.UserSettings;

namespace SafetyProduct.Contracts.Services
{
    public interface ICertificationManagementService
    {
        Task<IResponseData<List<CertificateModel>>> GetAllCertificatesAsync();
        Task<IResponseData<List<CertifiedEmployeeModel>>> GetAllCertifiedEmployeesAsync();
        Task<IResponseData<string>> UploadProfilePicture(int employeeId, string base64Image);
        Task<IResponseData<CertifiedEmployeeModel>> GetSelfCertificationModelAsync();
        Task<IResponseData<List<NameApiModel>>> GetEmployeeGroupsAsync();
        Task<IResponseData<List<AssignCertificationModel>>> GetAllCertificatesFullDataAsync();
        Task<IResponseData<UserCredentialFilesModel>> GetAllUsersFilesAndImagesAsync(int userId);
        Task<IResponseData<AggregatedCertificationData>> GetAggregatedCredentialDataAsync(CredentialFilterModel filter);
        Task<List<BaseCertifyEmployeeModel>> GetCertifyEmployeesAsync(CredentialFilterSettings filterSettings);
        Task<IResponseData<CertifiedEmployeeModel>> GetCertifyEmployeeByIdAsync(long employeeId);
    }
}
