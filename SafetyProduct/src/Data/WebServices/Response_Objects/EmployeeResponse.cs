/*
 * Holds one employee record received as JSON from a web service and stored in a local SQLite
 * table. The string EmployeeId and the long ID are two views of the same key: ID parses EmployeeId
 * when read and rewrites it when set, and equality and hashing both use EmployeeId. Display names
 * join first and last name, with the custom user ID appended when a shared report setting enables
 * user IDs. A second constructor builds the record from a certification employee model and presets
 * the display name.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Legacy.Data.WebServices.ResponseObjects;
using SafetyProduct.Models.DomainModels.CertificationManagement;
using SQLite;

namespace SafetyProduct.Data.WebServices.Response_Objects
{
    public class EmployeeResponse : ResponseObject, IEquatable<EmployeeResponse>, IBusinessUnit
    {
        [JsonProperty("isActive")] public bool IsAcive { get; set; }

        [JsonProperty("isRestricted")] public bool IsRestricted { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        [JsonProperty("CustomUserId")] public string CustomUserId { get; set; }

        [JsonProperty("Id")] public string EmployeeId { get; set; }

        [JsonProperty("BusinessUnitId")] public int BusinessUnitId { get; set; }

        private string _fullName;

        public string FacilityName { get; set; }

        [PrimaryKey]
        public override long ID
        {
            get
            {
                // A null or empty EmployeeId reads as 0. A non-numeric value, or one outside the
                // int range, makes int.Parse throw.
                return !String.IsNullOrEmpty(EmployeeId) ? int.Parse(EmployeeId): 0;
            }
            set
            {
                // Setting ID also sets EmployeeId, so 42 stores "42" and reads back as 42.
                base.ID = value;
                this.EmployeeId = value.ToString();
            }
        }
        public int FacilityId { get; set; }

        [JsonIgnore] 
        public string FullName
        {
            get
            {
                // The name is cached on first read, so later changes to FirstName or LastName do
                // not show. With both parts null, the cache holds a single space.
                if (string.IsNullOrEmpty(_fullName))
                {
                    _fullName = FirstName + " " + LastName;
                }

                return _fullName;
            }
            set
            {
                _fullName = value;
            }
        }

        [JsonIgnore]
        public string FullCombinedName
        {
            get
            {
                string fullName = String.Empty;
                if (!string.IsNullOrEmpty(CustomUserId) && ReportData.SharedInstance.IsUserIDsEnabled)
                {
                    fullName = FirstName + " " + LastName + " - " + CustomUserId;
                }
                else
                {
                    fullName = FirstName + " " + LastName;
                }
               
                return fullName;
            }
        }

        public bool Equals(EmployeeResponse other)
        {
            if (other == null) return false;
            return other.EmployeeId == this.EmployeeId;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is EmployeeResponse)) return false;
           return this.Equals(obj as EmployeeResponse);
        }

        public override int GetHashCode()
        {
            var hashCode = 1691431124;
            hashCode = hashCode +
                       EqualityComparer<string>.Default.GetHashCode(EmployeeId);
            return hashCode;
        }

        public override string ToString()
        {
            // With user IDs enabled but no first or last name, as after the model constructor, the
            // preset FullName is returned.
            if (ReportData.SharedInstance.IsUserIDsEnabled &&
                !(string.IsNullOrEmpty(FirstName) && string.IsNullOrEmpty(LastName)))
            {
                return FullCombinedName;
            }
            return FullName;
        }

        public EmployeeResponse(BaseCertifyEmployeeModel model)
        {
            ID = model.Id;
            // Only certified employee models carry a facility. Any other model leaves FacilityId
            // at 0.
            FacilityId = (model as CertifiedEmployeeModel)?.FacilityId ?? 0;
            FacilityName = model.Facility;

            // The suffix is added whatever the user-ID setting is. FirstName and LastName stay
            // unset, so FullName is the only name this instance carries.
            if (!string.IsNullOrEmpty(model.CustomUserId))
            {
                this.FullName = model.FullName + " - " + model.CustomUserId;
            }
            else
            {
                this.FullName = model.FullName;
            }
        }

        public EmployeeResponse()
        {
        }
    }
}
