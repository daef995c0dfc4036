/*
 * Converts certification and employee data between remote models, database models and domain
 * models through extension methods. Remote and database employees become domain employees. Domain
 * employees, certificates, names and certification assignments go back to database form. The
 * remote employee mapping also maps its nested certifications through the remote assignment
 * overload. Group ids are stored as JSON text on the database employee and parsed on read. A
 * missing date becomes DateTime.MinValue on read, and that default value becomes null again on
 * write, so an absent date survives a round trip.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SafetyProduct.Models.DbModels.CertificationManagement;
using SafetyProduct.Models.DomainModels.CertificationManagement;
using SafetyProduct.Models.RemoteModels.CertificationManagement;
using SafetyProduct.Models.UserSettings;

namespace SafetyProduct.Data.Mappers.CertificationManagement
{
    public static class CertificationManagementMappers
    {
        public static CertificateModel ToDomain(this CertificateModelRmt model)
        {
            return new CertificateModel
            {
                Name = model.Name,
                Id = model.Id,
            };
        }

        /// <summary>
        /// Carries only Name and Id, the same fields as the remote certificate overload.
        /// </summary>
        public static CertificateModel ToDomain(this CertificateModelDb model)
        {
            return new CertificateModel
            {
                Name = model.Name,
                Id = model.Id,
            };
        }
        
        public static NameApiModel ToDomain(this NameApiModelDb model)
            {
                return new NameApiModel()
                {
                    Name = model.Name,
                    ID = model.Id
                };
            }
            /// <summary>
            /// The explicit cast is needed because the database Id is an int, while ID on the
            /// domain model is a different type.
            /// </summary>
            public static NameApiModelDb ToDatabase(this NameApiModel model)
            {
                return new NameApiModelDb()
                {
                    Name = model.Name,
                    Id = (int)model.ID
                };
            }

        public static CertifiedEmployeeModel ToDomain(this CertifiedEmployeeModelRmt model)
        {
            // A null remote employee gives an empty employee whose Certifications is an empty list
            // rather than null, so callers can enumerate it without a check.
            if (model != null)
            {
                
                return new CertifiedEmployeeModel()
                {
                    Certifications = model.Certifications?.Select(ToDomain)?.ToList() ?? new List<AssignCertificationModel>(),
                    Id = model.Id,
                    Name = model.Name,
                    FullName = model.FullName,
                    CustomUserId = model.CustomUserId,
                    Facility = model.Facility,
                    FacilityId = model.FacilityId,
                    ProfilePictureUrl = model.ImageURI,
                    ImageId = model.ImageId,
                    
                    JobTitle = model.JobTitle,
                    HireDate = model.HireDate,
                    BusinessUnitId = model.BusinessUnitId,
                    GroupIds = model.GroupIds
                };
            }
            
            return new CertifiedEmployeeModel()
            {
                Certifications = new List<AssignCertificationModel>()
            };

        }

        public static CertifiedEmployeeModel ToDomain(this CertifiedEmployeeModelDb model)
        {
            int[] groupIds = null;
            // StringGroupIds holds the JSON written by ToDatabase, so "[3,7]" becomes { 3, 7 } and
            // "null" becomes null. Newtonsoft throws on a null or malformed string, and the empty
            // catch turns either case into a null GroupIds instead of failing the whole mapping.
            try
            {
                groupIds = JsonConvert.DeserializeObject<int[]>(model?.StringGroupIds);
            }
            catch
            {
            }
            
            return new CertifiedEmployeeModel()
            {
                Id = model.Id,
                Name = model.Name,
                Facility = model.Facility,
                FullName = model.FullName,
                CustomUserId = model.CustomUserId,
                ImageId = model.ImageId,
                ProfilePictureUrl = model.ProfilePictureUrl,
                JobTitle = model.JobTitle,
                HireDate = model.HireDate,
                BusinessUnitId = model.BusinessUnitId,
                GroupIds = groupIds
            };
        }

        

        /// <summary>
        /// Id and CertificationId are set in the initializer. The rest are copied one by one, with
        /// list and date defaults applied.
        /// </summary>
        public static AssignCertificationModel ToDomain(this AssignCertificationModelRmt model)
        {
            var certification = new AssignCertificationModel
            {
                CertificationId = model.CertificationId,
                Id = model.Id,
                CertificationPdfIds = model.CertificationPdfIds,
                CertificationImageIds = model.CertificationImageIds,
                PdfCertificates = model.CertificationPdfList,
                CertNumber = model.CertNumber,
                CertificationName = model.CertificationName,
                NoticeDaysUntilExpiration = model.NoticeDaysUntilExpiration
            };

            // A missing image URL list becomes an empty list, so the UI can iterate it directly.
            certification.CertificationImageUrls = model.CertificationImages ?? new List<string>(); 
            certification.CertifiedBy = model.CertifiedBy;
            // Taking .DateTime keeps the clock time and drops the offset. A missing date becomes
            // MinValue, for example a null CertifiedDate reads as 01/01/0001, which ToDatabase
            // later maps back to null.
            certification.CertifiedDate = model.CertifiedDate?.DateTime ?? System.DateTime.MinValue;
            certification.ExpirationDate = model.ExpirationDate?.DateTime ?? System.DateTime.MinValue;

            certification.IsActive = model.IsActive;
            certification.IssuedBy = model.IssuedBy;
            certification.UserId = model.UserId;
            certification.ELearning = model.ELearning;
            certification.InProcess = model.InProcess;
            certification.IsCourseLocked = model.IsCourseLocked;
            certification.IsShowLaunchLink = model.IsShowLaunchLink;
            certification.IsNonExpiring = model.IsNonExpiring;
            certification.DueDate = model.DueDate;
            certification.CertificationStatusId = model.CertificationStatusId;
            certification.CredentialAttributes = model.CredentialAttributes;
            
            return certification;
        }

        public static AssignCertificationModel ToDomain(this AssignCertificationModelDb model)
        {
            
            var certification = new AssignCertificationModel
            {
                CertificationId = model.CertificationId,
                Id = model.Id,
                CertificationImageIds = model.CertificationImageIds,
                NoticeDaysUntilExpiration = model.NoticeDaysUntilExpiration,
                CertNumber = model.CertNumber,
                CertificationName = model.CertificationName,
                
            };

            // Same empty-list and MinValue defaults as the remote overload, so database and remote
            // sources give the same domain shape for missing values.
            certification.CertificationImageUrls = model.CertificationImageUrls ?? new List<string>();
            certification.CertifiedBy = model.CertifiedBy;
            certification.CertifiedDate = model.CertifiedDate?.DateTime ?? System.DateTime.MinValue;
            certification.ExpirationDate= model.ExpirationDate?.DateTime ?? System.DateTime.MinValue;
            certification.IsActive = model.IsActive;
            certification.IssuedBy = model.IssuedBy;

            certification.InProcess = model.InProcess;
            certification.IsCourseLocked = model.IsCourseLocked;
            certification.ELearning = model.ELearning;
            
            certification.IsShowLaunchLink = model.IsShowLaunchLink;
            certification.IsNonExpiring = model.IsNonExpiring;

            certification.DueDate = model.DueDate;
            certification.CertificationStatusId = model.CertificationStatusId;
            certification.CredentialAttributes = model.CredentialAttributes;
            return certification;
        }

        
        
        /// <summary>
        /// employeeId comes from the caller and fills EmployeeId on the row, tying the assignment
        /// to its employee record.
        /// </summary>
        public static AssignCertificationModelDb ToDatabase(this AssignCertificationModel model, int employeeId)
        {
            return new AssignCertificationModelDb()
            {
                Id = model.Id,
                EmployeeId = employeeId,
                CertificationId = model.CertificationId,
                ExpirationDate = model.ExpirationDate == default(System.DateTime) ? (System.DateTimeOffset?)null : model.ExpirationDate,
                CertifiedDate = model.CertifiedDate == default(System.DateTime) ? (System.DateTimeOffset?)null : model.CertifiedDate,
                CertificationImageIds = model.CertificationImageIds,
                CertificationImageUrls = model.CertificationImageUrls,
                CertifiedBy = model.CertifiedBy,
                CertNumber = model.CertNumber,
                IssuedBy = model.IssuedBy,
                CertificationName = model.CertificationName,
                NoticeDaysUntilExpiration = model.NoticeDaysUntilExpiration,
                CertificationStatus = model.CertificationStatus,
                IsActive = model.IsActive,
                ELearning = model.ELearning,
                IsCourseLocked = model.IsCourseLocked,
                InProcess = model.InProcess,
                IsShowLaunchLink = model.IsShowLaunchLink,
                IsNonExpiring = model.IsNonExpiring,
                DueDate = model.DueDate,
                CertificationStatusId = model.CertificationStatusId.GetValueOrDefault(),
                CredentialAttributes = model.CredentialAttributes
            };
        }

        public static CertifiedEmployeeModelDb ToDatabase(this CertifiedEmployeeModel model)
        {
            return new CertifiedEmployeeModelDb()
            {
              Id = model.Id,
              Name = model.Name,
              FullName = model.FullName,
              CustomUserId = model.CustomUserId,
              Facility = model.Facility,
              ImageId = model.ImageId,
              JobTitle = model.JobTitle,
              ProfilePictureUrl = model.ProfilePictureUrl,
              HireDate = model.HireDate,
              BusinessUnitId = model.BusinessUnitId,
              StringGroupIds = JsonConvert.SerializeObject(model.GroupIds)
            };
        }

        public static CertificateModelDb ToDatabase(this CertificateModel model)
        {
            return new CertificateModelDb()
            {
              Id = model.Id,
              Name = model.Name
            };
        }
    }
}
