using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SafetyProduct.Contracts.Services;
using SafetyProduct.Data.Remote.Services.ClientLocators;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Models.Credentials;
using SafetyProduct.Models.DomainModels.CertificationManagement;
using SafetyProduct.Models.RemoteModels.CertificationManagement;
using SafetyProduct.Models.RemoteModels.General;
using SafetyProduct.Models.UserSettings;
using SafetyProduct.Data.Mappers.CertificationManagement;
using SafetyProduct.Data.WebServices.Response_Objects;

namespace SafetyProduct.Data.Remote.Services.CertificationManagement
{
    /// <summary>
    /// Class CertificationManagementService.
    /// </summary>
    /// <seealso cref="SafetyProduct.Data.Remote.Services.BaseHttpService{SafetyProduct.Data.Remote.Services.ClientLocators.FendenexClientLocator}" />
    /// <seealso cref="ICertificationManagementService" />
    public class CertificationManagementService : BaseHttpService<FendenexClientLocator>, ICertificationManagementService
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CertificationManagementService"/> class.
        /// </summary>
        /// <param name="clientLocator">The client locator.</param>
        public CertificationManagementService(FendenexClientLocator clientLocator) : base(clientLocator)
        {
        }

        /// <summary>
        /// Gets all certificates asynchronous.
        /// </summary>
        /// <returns>Task&lt;IResponseData&lt;List&lt;CertificateModel&gt;&gt;&gt;.</returns>
        public async Task<IResponseData<List<CertificateModel>>> GetAllCertificatesAsync()
        {
            IResponseData<List<CertificateModelRmt>> resp = null;
            try
            {
                resp = await GetAsync<List<CertificateModelRmt>>(HttpMethods.GetAllCertificates);
                // A null response, a non-success status and a missing payload all give null rather
                // than an empty list, so callers cannot tell these cases from an exception.
                if (resp == null || !resp.IsSuccess || resp.Data == null)
                {
                    return null;
                }

                // Each remote certificate is converted to its domain form and sorted by Name with
                // the default string ordering before being handed on with the original response.
                var domainCertificates = resp.Data.Select(d => d.ToDomain()).OrderBy(e => e.Name)?.ToList();
                return MapResponseDataToDomain(resp, domainCertificates);
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Gets all certified employees.
        /// </summary>
        /// <returns>List&lt;CertifiedEmployeeModel&gt;.</returns>
        public async Task<IResponseData<List<CertifiedEmployeeModel>>> GetAllCertifiedEmployeesAsync()
        {
            IResponseData<List<CertifiedEmployeeModelRmt>> resp = null;
            try
            {
                resp = await GetAsync<List<CertifiedEmployeeModelRmt>>(HttpMethods.GetAllCertifiedEmployees);
                if (resp == null || !resp.IsSuccess || resp.Data == null)
                {
                    return null;
                }

                // When the legacy report data has user IDs enabled, each Name is rebuilt before
                // conversion and sorting; otherwise the Name sent by the server is kept. For
                // example, FullName "F" with CustomUserId "42" becomes "F - 42", and a null or
                // empty CustomUserId leaves just "F".
                if (SafetyProduct.Legacy.Data.Audit.ReportData.SharedInstance.IsUserIDsEnabled)
                {
                    foreach (var employee in resp.Data)
                    {
                        // Null entries are skipped here and later come through the conversion as
                        // null items.
                        if (employee == null) continue;

                        if (!string.IsNullOrEmpty(employee.CustomUserId))
                        {
                            employee.Name = $"{employee.FullName} - {employee.CustomUserId}";
                        }
                        else
                        {
                            employee.Name = employee.FullName;
                        }
                    }
                }

                // The null-conditional steps let null entries pass through as null items. OrderBy
                // with the default comparer treats a null key as lowest, so null items and items
                // with a null Name sort to the front.
                var domainCertificates = resp.Data?.Select(r => r?.ToDomain())?.OrderBy(e => e?.Name)?.ToList();
                return MapResponseDataToDomain(resp, domainCertificates);
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Uploads the profile picture.
        /// </summary>
        /// <param name="employeeId">The employee identifier.</param>
        /// <param name="base64Image">The base64 image.</param>
        /// <returns>Task&lt;IResponseData&lt;string&gt;&gt;.</returns>
        public async Task<IResponseData<string>> UploadProfilePicture(int employeeId, string base64Image)
        {
            // Anonymous payload whose property names become the JSON keys; MimeType is fixed to
            // image/png whatever format the base64 data holds.
            var request = new
            {
                Id = employeeId,
                FileData = base64Image,
                MimeType = "image/png"
            };

            var content = new StringContent(JsonConvert.SerializeObject(request));
            // Unlike the readers, this call has no try/catch, so any exception from the post
            // propagates to the caller.
            var resp = await PostAsync<StorageResponseRmt>(HttpMethods.SaveEmployeePhoto, content: content);
            // Only the storage URL is kept as the string payload and is passed with resp to
            // MapResponseDataToDomain; a missing Data gives a null URL.
            return MapResponseDataToDomain(resp, resp.Data?.Url);
        }

        /// <summary>
        /// Gets the self certification model asynchronous.
        /// </summary>
        /// <returns>Task&lt;IResponseData&lt;CertifiedEmployeeModel&gt;&gt;.</returns>
        public async Task<IResponseData<CertifiedEmployeeModel>> GetSelfCertificationModelAsync()
        {
            IResponseData<CertifiedEmployeeModelRmt> resp = null;
            try
            {
                resp = await GetAsync<CertifiedEmployeeModelRmt>(HttpMethods.GetSelfCertificationInfo);
                if (resp == null || !resp.IsSuccess || resp.Data == null)
                {
                    return null;
                }

                var domainData = resp.Data?.ToDomain();

                return MapResponseDataToDomain(resp, domainData);
            }
            catch (Exception e)
            {
                return null;
            }
        }

        #region New Group and User ListPickers

        /// <summary>
        /// Gets the employee groups list asynchronous.
        /// </summary>
        /// <returns>Task&lt;IResponseData&lt;List&lt;NameApiModel&gt;&gt;&gt;.</returns>
        public async Task<IResponseData<List<NameApiModel>>> GetEmployeeGroupsAsync()
        {
            IResponseData<List<NameApiModel>> resp = null;
            try
            {
                resp = await GetAsync<List<NameApiModel>>("groups");
                if (resp == null || !resp.IsSuccess || resp.Data == null)
                {
                    return null;
                }

                return resp;
            }
            catch (Exception e)
            {
                return null;
            }
        }

        #endregion

        #region API v3.1

        /// <summary>
        /// Gets all certificates full data asynchronous.
        /// </summary>
        /// <returns>awaitable task containing list of AssignCertificationModel</returns>
        public async Task<IResponseData<List<AssignCertificationModel>>> GetAllCertificatesFullDataAsync()
        {
            IResponseData<List<AssignCertificationModelRmt>> resp = null;
            try
            {
                resp = await GetAsync<List<AssignCertificationModelRmt>>("employeeCredentials");
                if (resp == null || !resp.IsSuccess || resp.Data == null)
                {
                    return null;
                }

                var domainData = resp.Data.Select(r => r.ToDomain()).AsParallel().ToList();
                return MapResponseDataToDomain(resp, domainData);
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Gets all users files and images asynchronous.
        /// </summary>
        /// <param name="userId">userId</param>
        /// <returns>List of user credential files model</returns>
        public async Task<IResponseData<UserCredentialFilesModel>> GetAllUsersFilesAndImagesAsync(int userId)
        {
            IResponseData<UserCredentialFilesModel> resp = null;
            try
            {
                // The user id goes into the query string. A thrown call leaves resp null, so the
                // catch returns null. A completed but unsuccessful response is returned unchanged,
                // without the checks the other readers apply.
                resp = await GetAsync<UserCredentialFilesModel>(string.Format("getUserCredentialFiles?id={0}", userId));

                return resp;
            }
            catch (Exception e)
            {
                return resp;
            }
        }

        /// <summary>
        /// Gets the aggregated credential data asynchronous.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <returns>Task&lt;IResponseData&lt;AggregatedCertificationData&gt;&gt;.</returns>
        public async Task<IResponseData<AggregatedCertificationData>> GetAggregatedCredentialDataAsync(
            CredentialFilterModel filter)
        {
            IResponseData<AggregatedCertificationData> resp = null;
            try
            {
                // The filter object is sent as a JsonContent request body, and the response is
                // returned without mapping or status checks.
                resp = await PostAsync<AggregatedCertificationData>("getAggregatedCredentialData",
                    content: new JsonContent(filter));

                return resp;
            }
            catch (Exception e)
            {
                return resp;
            }
        }

        /// <summary>
        /// Retrives the certify employees from API.
        /// </summary>
        /// <param name="filterSettings">The Filter settings.</param>
        /// <returns>certify employee model</returns>
        public async Task<List<BaseCertifyEmployeeModel>> GetCertifyEmployeesAsync(CredentialFilterSettings filterSettings)
        {
            try
            {
                var certifyEmployees = await PostAsync<BaseCertifyEmployeeModelResponse>("getCertifyEmployees",
                    content: new JsonContent(filterSettings));

                // Only the inner Values list is returned, dropping the response wrapper. A missing
                // response, missing Data or any exception gives null.
                return certifyEmployees?.Data?.Values;
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the certify employee by identifier asynchronous.
        /// </summary>
        /// <param name="employeeId">The employee identifier.</param>
        /// <returns>certify employee model</returns>
        public async Task<IResponseData<CertifiedEmployeeModel>> GetCertifyEmployeeByIdAsync(long employeeId)
        {
            try
            {
                var certifyEmployee = await GetAsync<CertifiedEmployeeModel>(string.Format("api/CertifyEmployee/GetCertifyEmployee/?id={0}", employeeId));

                return certifyEmployee;
            }
            catch (Exception e)
            {
                return null;
            }
        }

        #endregion
    }
}
