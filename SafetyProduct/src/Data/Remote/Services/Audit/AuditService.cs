/*
 * Wraps the audit endpoints used by the app: deleting an open inspection, loading a form or saved
 * form by id, uploading a signature, changing a form's favorite state, and reading project asset
 * templates and the maximum form count. Form synchronization is delegated to an ISyncDataService
 * taken from the app container. Most calls catch exceptions and return null, and several check the
 * network first and return null or 0 when offline. GetSavedAuditFormsAsync combines both sides: it
 * syncs when online and then always reads saved forms from the local repository.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Prism.Ioc;
using SafetyProduct.Data.Remote.Services.ClientLocators;
using SafetyProduct.Data.Repositories;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Data.WebServices.Remote.Services.SyncDataService;
using SafetyProduct.Data.WebServices.Response_Objects;
using SafetyProduct.Legacy.Data.Audit;

namespace SafetyProduct.Data.Remote.Services.Audit
{
    public class AuditService : BaseHttpService<FendenexClientLocator>, IAuditService
    {
        private readonly ISyncDataService _syncDataService;

        /// <summary>
        /// Application.Current must already be the App with its container set up, because the sync
        /// service is resolved here rather than injected.
        /// </summary>
        public AuditService(FendenexClientLocator clientLocator) : base(clientLocator)
        {
            _syncDataService = (Xamarin.Forms.Application.Current as App).Container.Resolve<ISyncDataService>();
        }

        public async Task<IResponseData<ResponseObject>> DeleteOpenedInspectionsAsync(long inspectionId)
        {
            IResponseData<ResponseObject> resp = null;

            try
            {
                // For inspectionId 15 the DELETE goes to "api/auditinstance/remove?instanceId=15";
                // an exception leaves resp null.
                resp = await DeleteAsync<ResponseObject>(string.Format("api/auditinstance/remove?instanceId={0}", inspectionId));
            }
            catch (Exception exception)
            {

            }

            return resp;
        }

        public async Task<IResponseData<AuditForm>> GetAuditFormAsync(long auditFormID)
        {
            IResponseData<AuditForm> resp = null;

            try
            {
                resp = await GetAsync<AuditForm>(string.Format("/api/audit/{0}", auditFormID));
            }
            catch (Exception exception)
            {

            }

            return resp;
        }

        public async Task SyncAuditFormsAsync()
        {
            // Synchronization is handled entirely by the shared sync service; exceptions from it
            // reach the caller.
            await _syncDataService.SyncFormsAsync();
        }

        /// <summary>
        /// Returns 0 when offline or when the upload fails, and otherwise the int the server
        /// returns; exceptions from PostAsync reach the caller.
        /// </summary>
        public async Task<int> UploadSignatureAsync(string signatureBase64)
        {
            if (!WebServices.WebServices.HasNetworkConnection())
            {
                return 0;
            }

            // Sent as JSON with the signature under Data and the fixed folder name "signatures".
            var body = new { Folder = "signatures", Data = signatureBase64 };

            var result = await PostAsync<int>(HttpMethods.UploadSignature, null, new JsonContent(body));

            return result.IsSuccess ? result.Data : 0;
        }

        public async Task<List<AuditForm>> GetSavedAuditFormsAsync()
        {
            List<AuditForm> list;

            try
            {
                // Offline, the sync is skipped and the locally stored forms are returned as they
                // are.
                if (WebServices.WebServices.HasNetworkConnection())
                {
                    await _syncDataService.SyncSavedFormsAsync();
                }

                // Reads saved forms from the shared local repository, which the sync above
                // refreshes when online.
                list = AuditFormRepository.SharedInstance.GetAllSavedForms();
            }
            catch
            {
                // A failure in either the sync or the repository read gives null, not an empty
                // list.
                list = null;
            }

            return list;
        }

        public async Task<IResponseData<AuditForm>> GetSavedAuditFormAsync(long auditFormID)
        {
            IResponseData<AuditForm> resp = null;

            try
            {
                resp = await GetAsync<AuditForm>(string.Format("/api/auditinstance/{0}", auditFormID));
            }
            catch (Exception exception)
            {

            }

            return resp;
        }

        /// <summary>
        /// Returns true or false from the response's IsSuccess, or null if the PUT throws; the
        /// payload value of the response is not used.
        /// </summary>
        public async Task<bool?> PutNewFavoriteStateAsync(FavoriteFormModel favoriteFormModel)
        {
            var url = "/api/audit";
            IResponseData<bool?> resp = null;

            try
            {
                JsonContent jsonContent = new JsonContent(favoriteFormModel);
                resp = await PutAsync<bool?>(url, null, jsonContent);
            }
            catch (Exception exception)
            {
                
            }
            return resp?.IsSuccess;
        }

        public async Task<IResponseData<List<ProjectsAssetsTemplateModel>>> GetProjectsAssetsTemplatesAsync()
        {
            IResponseData<List<ProjectsAssetsTemplateModel>> resp = null;

            try
            {
                resp = await GetAsync<List<ProjectsAssetsTemplateModel>>("/GetProjects");
            }
            catch (Exception exception)
            {

            }

            return resp;
        }

        public async Task<IResponseData<FormsMaxCountModel>> GetMaxFormsAsync()
        {
            IResponseData<FormsMaxCountModel> resp = null;

            // Offline, no request is made and null is returned.
            if (!WebServices.WebServices.HasNetworkConnection())
            {
                return resp;
            }

            try
            {
                resp = await GetAsync<FormsMaxCountModel>(HttpMethods.GetMaxCountForms);
            }
            catch (Exception exception)
            {
                
            }

            return resp;
        }
    }
}
