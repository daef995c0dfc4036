/*
 * Carries the motor vehicle section of a statement: which vehicle and asset were involved, who was
 * driving, trailer and towing details, driver and insurance data, and photo references. Every
 * field except Id is nullable or a reference type, so a missing value stays null instead of taking
 * a default. No JSON attributes are used, so serialized names follow the property names.
 */
namespace SafetyProduct.Legacy.Data.Models
{
    public class StatementMotorVehicleModel
    {
        public int Id { get; set; }

        public int? StatementId { get; set; }
        /// <summary>
        /// Several yes or no answers are nullable bool, so an unanswered question differs from
        /// false.
        /// </summary>
        public bool? IsCompanyVehicle { get; set; }

        public bool? CompanyAsset { get; set; }

        public bool? OtherAsset { get; set; }

        public int? AssetId { get; set; }

        public int? AssetCategoryId { get; set; }


        public bool? SelfWasDriving { get; set; }


        public bool? AnotherEmployeeWasDriving { get; set; }


        public bool? ContractorWasDriving { get; set; }


        public int? AnotherEmployeeId { get; set; }


        public int? ContractorId { get; set; }


        public string DamageDescription { get; set; }


        /// <summary>
        /// This answer and WasVehicleTowed are strings rather than bools.
        /// </summary>
        public string WasTrailerAttached { get; set; }

        public int? TrailerId { get; set; }


        public int? TrailerCategoryId { get; set; }


        public string TrailerDamageDescription { get; set; }

        public string Make { get; set; }

        public string Model { get; set; }

        public int? Year { get; set; }

        public string DriversName { get; set; }

        public string DriversContactInformation { get; set; }

        /// <summary>
        /// Each photo slot is a nullable image ID paired with a matching Description string further
        /// down, such as FrontImageId with FrontDescription.
        /// </summary>
        public int? FrontImageId { get; set; }

        public int? RightSideImageId { get; set; }

        public int? LeftSideImageId { get; set; }

        public int? BackImageId { get; set; }

        public int? VinImageId { get; set; }

        public int? DriverLicenseImageId { get; set; }
        
        public int? DriverLicenseBackImageId { get; set; }

        public int? InsuranceImageId { get; set; }

        public int? InsuranceBackImageId { get; set; }

        public string WasVehicleTowed { get; set; }

        public string TowCompany { get; set; }

        public string TowContactInfo { get; set; }

        public string TowAddress { get; set; }

        public bool? ThirdPartyWasDriving { get; set; }

        public string MotorVehicleInvolvedOption { get; set; }

        /// <summary>
        /// Trailer photos are a plain array of image IDs rather than named slots.
        /// </summary>
        public int[] TrailerImages { get; set; }

        public string FrontDescription { get; set; }

        public string RightSideDescription { get; set; }

        public string LeftSideDescription { get; set; }

        public string BackDescription { get; set; }

        public string VinDescription { get; set; }

        public string DriverLicenseDescription { get; set; }

        public string DriverLicenseBackDescription { get; set; }

        public string InsuranceDescription { get; set; }

        public string InsuranceBackDescription { get; set; }


        public string ContractorName { get; set; }

        public int? ContractorWorkTypeId { get; set; }


        public string ContractorWorkTypeName { get; set; }

        public Contractor Contractor { get; set; }
        /// <summary>
        /// Both ISO code fields are typed object, so they take whatever value is assigned.
        /// </summary>
        public object DriversContactInformationISOCode { get; set; }
        public object TowContactInfoISOCode { get; set; }
    }
}
