/*
 * Central list of relative endpoint paths that services pass as request URLs. Relative paths
 * resolve against the client's BaseAddress by standard URI rules. A leading slash, as in
 * "/changePassword", replaces the base path, while a path like "userInfo" is placed after the base
 * path's last slash. The first group are read-only properties. The later ones are public static
 * fields, so any code can reassign them and every later request sees the new value.
 * BaseHttpService also branches on URL text, so changing a path can alter which parsing branch a
 * request takes.
 */
namespace SafetyProduct
{
    public static class HttpMethods
    {


        /// <summary>
        /// Example: with a base path of /app/ this becomes /app/userInfo; with /app and no trailing
        /// slash it becomes /userInfo.
        /// </summary>
        public static string GetUserStatus
        {
            get
            {
                return "userInfo";
            }
        }
        public static string UserPhoneSettings
        {
            get
            {
                return "userSettings";
            }
        }

        public static string SendVerificationCode
        {
            get
            {
                return "sendCode";
            }
        }

        public static string ValidateVerificationCode
        {
            get
            {
                return "validateCode";
            }
        }


        public static string GetAllSds
        {
            get
            {
                return "api/SDSMaterials/getAllSDS";
            }
        }

        public static string NewSdsRequest
        {
            get
            {
                // The leading slash makes this resolve from the host root, ignoring any path in
                // the base address.
                return "/sendSdsRequest";
            }
        }

        public static string GetCompanySettingsUrl
        {
            get
            {
                return "companySettings";
            }
        }

        public static string SaveLanguageSettings
        {
            get
            {
                // Ends with a slash, so an appended segment lands under language, e.g. adding "de"
                // gives "/userSettings/language/de".
                return ("/userSettings/language/");
            }
        }

        public static string ChangePassword
        {
            get
            {
                return "/changePassword";
            }
        }

        public static string RequireChangePassword
        {
            get
            {
                return "/requireChangePassword";
            }
        }
        public static string GetCompanyConfiguration
        {
            get
            {
                return "api/claims";
            }
        }

        public static string GetFacilities
        {
            get
            {
                return "api/MobileFacility/GetFacilityList";
            }
        }

        public static string GetLocations
        {
            get
            {
                return "api/mobilelocation";
            }
        }

        public static string GetEmployees
        {
            get
            {
                return "api/mobile/GetEmployeeList";
            }
        }
        public static string GetContractors
        {
            get
            {
                return "/api/MobileContractor";
            }
        }


        public static string GetAllCertifiedEmployees
        {
            get
            {
                return "api/CertifyEmployee";
            }
        }

        public static string GetAllCertificates
        {
            get
            {
                return "api/CertificationApi";
            }
        }


        public static string SaveEmployeePhoto
        {
            get
            {
                return "saveEmployeePhoto";
            }
        }

        public static string GetSelfCertificationInfo
        {
            get
            {
                return "getselfCertificationInfo";
            }
        }

        public static string SavePdfFile
        {
            get
            {
                return "/certificationFiles/savePdfFile";
            }
        }

        /// <summary>
        /// Field rather than property: it can be reassigned at runtime, and later readers see the
        /// new value.
        /// </summary>
        public static string LoadRequestsPOSTUrl = "SubmittedReportsApi/LoadReports";
        /// <summary>
        /// Ends with "?id=", so an id concatenated onto it becomes the query value, e.g. adding 42
        /// gives "/ReportSummaryApi/GetSubmittedReportSummary?id=42".
        /// </summary>
        public static string GetSubmittedReportsGETUrl = "/ReportSummaryApi/GetSubmittedReportSummary?id=";
        public static string GetAssetAttrigutes = "getAssetAttributeData";
        public static string GetTags = "/getDocumentTags";
        public static string GetDocuments = "/loadDocuments";
        public static string GetDocumentDetails = "/getViewDocument";

        public static string GetAllFormsPagination = "/getAllFormsByPage";
        public static string GetInvolveWorkingSituationOptions = "/getInvolvedWorkingSituationOptions";
        public static string GetContributionOptions = "/getContributionOptions";
        public static string GetEmployeePagination = "/getAllEmployeesByPage";


        public static string GetInactiveForms = "/getInActiveForms";
        public static string GetDeletedForms = "/getDeletedInstanceForms";


        public static string GetAssetsByPage = "/getAllAssetsByPage";
        public static string GetDeletedAssets = "/getInactiveAssetIds";

        public static string UploadSignature = "/uploadSignatureFile";
        public static string GetMaxCountForms = "/getCountOfOpenedForms";
        public static string GetSavedFormsPagination = "/getAllSavedByCurrentUserByPage";


        /// <summary>
        /// Resolved from the host root like the other leading-slash entries.
        /// </summary>
        public static string ClearCache = "/api/mobilelogout";
        public static string CreateTaskModel = "updateTask";
    }
}
