/*
 * Contract for audit form work: fetching live or saved forms by id, syncing forms, and uploading a
 * base64 signature for an integer result. It also covers toggling favourites with a nullable bool
 * result, loading project asset templates and form-count limits, and deleting an opened
 * inspection.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SafetyProduct.Data.WebServices.Response_Objects;
using SafetyProduct.Legacy.Data.Audit;

namespace SafetyProduct.Data.Remote.Services.Audit
{
    public interface IAuditService
    {
        Task<IResponseData<AuditForm>> GetAuditFormAsync(long auditFormID);
        Task SyncAuditFormsAsync();
        Task<int> UploadSignatureAsync(string signatureBase64);
        Task<bool?> PutNewFavoriteStateAsync(FavoriteFormModel favoriteFormModel);
        Task<IResponseData<List<ProjectsAssetsTemplateModel>>> GetProjectsAssetsTemplatesAsync();
        Task<IResponseData<FormsMaxCountModel>> GetMaxFormsAsync();
        Task<List<AuditForm>> GetSavedAuditFormsAsync();
        Task<IResponseData<AuditForm>> GetSavedAuditFormAsync(long auditFormID);
        Task<IResponseData<ResponseObject>> DeleteOpenedInspectionsAsync(long inspectionId);
    }
}
