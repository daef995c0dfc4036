/*
 * Declares the credential filter state, held as a full model, and the conversions around it. It
 * builds filter items from employee groups, certificates and facilities, copies the model, saves
 * it locally, and casts between the mobile model and the backend filter model. It also gives a
 * text listing of the filters and can clear them.
 */
using System.Collections.Generic;
using SafetyProduct.Models.Credentials;
using SafetyProduct.Models.DomainModels.CertificationManagement;
using SafetyProduct.Models.DomainModels.General;
using SafetyProduct.Models.UserSettings;

namespace SafetyProduct.Contracts.Services
{
    public interface ICredentialsFilterService
    {
        CredentialsFilterFullModel CredentialsFilterFullModel { get; set; }
        string GetFiltersListText();
        void ClearCredentialsFilter();
        CredentialFilterItem GetEmployeeGroupsFilterCollection(List<NameApiModel> collectionToConvert);
        CredentialFilterItem GetFilterCetrificatesCollection(List<CertificateModel> collectionToConvert);
        CredentialFilterItem GetFilterFacilitiessCollection(List<FacilityModel> collectionToConvert);
        CredentialsFilterFullModel CopyCredentialsFilterFullModel(CredentialsFilterFullModel itemToCopy);
        void SaveLocallyCredentialsFilterFullModel();
        CredentialFilterModel CastFilterCollectionForBackend();
        void CastFilterCollectionForMobile(CredentialFilterModel model);
    }
}
