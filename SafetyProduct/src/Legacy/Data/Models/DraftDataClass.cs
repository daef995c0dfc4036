/*
 * Holds one incident report draft as a flat set of properties that Json.NET fills from JSON and
 * writes back to JSON, with no methods, constructor or checks of its own. Each property has a
 * JsonProperty attribute that fixes its JSON key. Five arrays are also marked JsonIgnore, so they
 * never cross the JSON boundary and can only be set from code. Data comes in when a payload is
 * deserialized into an instance and goes out when that instance is serialized; in between, any
 * code may set any property in any order, and the class ties no property to another.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Legacy.ViewModels;
using SafetyProduct.Models.Draft;
using Xamarin.Forms.Internals;

namespace SafetyProduct.Legacy.Data.Models
{
    /// <summary>
    /// Every member is a public auto-property left at its default, so a new instance has null
    /// references, zero numbers, false flags and default(DateTimeOffset). No list or array is
    /// created up front, so each stays null until JSON or code assigns it, and callers must check
    /// for null before iterating. The properties come in three kinds: non-nullable value types,
    /// nullable value types that can hold null for "not given", and dynamic properties whose
    /// runtime type depends on the JSON token read.
    /// </summary>
    public class DraftDataClass
    {
        /// <summary>
        /// The key in the attribute happens to match the C# name here and elsewhere, but it still
        /// pins the wire name: renaming the property would keep "StructuralAssetId" in the JSON.
        /// Because the type is int?, a missing or null key leaves null, which stays distinct from
        /// an id of 0.
        /// </summary>
        [JsonProperty("StructuralAssetId")]
        public int? StructuralAssetId { get; set; }

        /// <summary>
        /// Non-nullable long: a missing key leaves 0, but with Json.NET's default settings an
        /// explicit JSON null for this key makes deserialization fail instead of giving 0. The same
        /// holds for every non-nullable bool, int, long and DateTimeOffset property in this class.
        /// </summary>
        [JsonProperty("Id")]
        public long Id { get; set; }

        /// <summary>
        /// Each element of the JSON array becomes a StatementMaterialViewModel; a missing key
        /// leaves the list null, while an empty JSON array gives an empty list.
        /// </summary>
        [JsonProperty("StatementMaterials")]
        public List<StatementMaterialViewModel> StatementMaterials { get; set; }

        [JsonProperty("AudioId")]
        public int? AudioId { get; set; }

        /// <summary>
        /// Stored as decimal?, apart from AudioId above and the Audio object further down; setting
        /// one of the three does not change the others.
        /// </summary>
        [JsonProperty("AudioDuration")]
        public decimal? AudioDuration { get; set; }

        /// <summary>
        /// This key is separate from FacilityLocationId further down, which is a non-nullable long;
        /// the two are read and written on their own, and nothing here keeps them equal.
        /// </summary>
        [JsonProperty("FacilitiesLocationId")]
        public int? FacilitiesLocationId { get; set; }

        /// <summary>
        /// Only a stored flag: the class never reads it, so every setter still works whatever its
        /// value.
        /// </summary>
        [JsonProperty("IsReadOnly")]
        public bool IsReadOnly { get; set; }

        [JsonProperty("IsIncognito")]
        public bool IsIncognito { get; set; }

        /// <summary>
        /// These four ISO code properties are strings, while PoliceOfficersContactInfoISOCode and
        /// SpecificPersonPhoneNumberISOCode are dynamic, so only the latter two can hold a
        /// non-string token taken from the JSON.
        /// </summary>
        [JsonProperty("EnvironmentalDamagePhoneNumberISOCode")]
        public string EnvironmentalDamagePhoneNumberISOCode { get; set; }

        [JsonProperty("InjuryPhoneNumberISOCode")]
        public string InjuryPhoneNumberISOCode { get; set; }

        [JsonProperty("PropertyOwnedByPhoneNumberISOCode")]
        public string PropertyOwnedByPhoneNumberISOCode { get; set; }

        [JsonProperty("SecurityPhoneNumberISOCode")]
        public string SecurityPhoneNumberISOCode { get; set; }

        /// <summary>
        /// A dynamic property takes whatever the JSON token gives under Json.NET: an integer such
        /// as 7 arrives as a boxed long, a nested object as a JObject, an array as a JArray, and
        /// with default settings an ISO-style date string may arrive as a DateTime. Member access
        /// and operators on it bind at run time, so a wrong assumption about its shape throws only
        /// when that line runs. This applies to every dynamic property below.
        /// </summary>
        [JsonProperty("SummaryDetails")]
        public dynamic SummaryDetails { get; set; }

        [JsonProperty("IncidentSupervisorName")]
        public dynamic IncidentSupervisorName { get; set; }

        /// <summary>
        /// Typed as long?, unlike InjuryHappenedToEmployeeId and EnvironmentalDamageEmployeeId,
        /// which are dynamic and may hold a different runtime type for the same kind of id.
        /// </summary>
        [JsonProperty("EmployeeId")]
        public long? EmployeeId { get; set; }

        /// <summary>
        /// Three states: true, false, or null when the key is missing or null; a check such as ==
        /// true treats null the same as false.
        /// </summary>
        [JsonProperty("InjuryExists")]
        public bool? InjuryExists { get; set; }

        [JsonProperty("IllnessExists")]
        public bool? IllnessExists { get; set; }

        /// <summary>
        /// Because this is dynamic, comparing it with a long binds at run time: if the JSON held
        /// the string "42", comparing it with 42L throws instead of returning false.
        /// </summary>
        [JsonProperty("InjuryHappenedToEmployeeId")]
        public dynamic InjuryHappenedToEmployeeId { get; set; }

        /// <summary>
        /// The three InjuryHappenedTo flags are separate bools, and nothing here stops more than
        /// one from being true. InjuryHappenedTo below is stored on its own and is not derived from
        /// them.
        /// </summary>
        [JsonProperty("InjuryHappenedToEmployee")]
        public bool InjuryHappenedToEmployee { get; set; }

        [JsonProperty("InjuryHappenedToSelf")]
        public bool InjuryHappenedToSelf { get; set; }

        [JsonProperty("InjuryHappenedToThirdParty")]
        public bool InjuryHappenedToThirdParty { get; set; }

        [JsonProperty("InjuryHappenedTo")]
        public dynamic InjuryHappenedTo { get; set; }

        /// <summary>
        /// Each section (injury, property damage, security, environmental) keeps its contractor id,
        /// name, work type id and work type name as four loose values. No name is looked up from an
        /// id here, so changing an id leaves the matching name as it was.
        /// </summary>
        [JsonProperty("InjuryContractorId")]
        public dynamic InjuryContractorId { get; set; }

        [JsonProperty("InjuryContractorName")]
        public dynamic InjuryContractorName { get; set; }

        [JsonProperty("InjuryContractorWorkTypeId")]
        public dynamic InjuryContractorWorkTypeId { get; set; }

        [JsonProperty("InjuryContractorWorkTypeName")]
        public dynamic InjuryContractorWorkTypeName { get; set; }

        [JsonProperty("PropertyDamageContractorId")]
        public dynamic PropertyDamageContractorId { get; set; }

        [JsonProperty("PropertyOwnedByContractorName")]
        public dynamic PropertyOwnedByContractorName { get; set; }

        [JsonProperty("PropertyDamageContractorWorkTypeId")]
        public dynamic PropertyDamageContractorWorkTypeId { get; set; }

        [JsonProperty("PropertyDamageContractorWorkTypeName")]
        public dynamic PropertyDamageContractorWorkTypeName { get; set; }

        [JsonProperty("SecurityContractorId")]
        public dynamic SecurityContractorId { get; set; }

        [JsonProperty("SecurityThreatContractorName")]
        public dynamic SecurityThreatContractorName { get; set; }

        [JsonProperty("SecurityContractorWorkTypeId")]
        public dynamic SecurityContractorWorkTypeId { get; set; }

        [JsonProperty("SecurityContractorWorkTypeName")]
        public dynamic SecurityContractorWorkTypeName { get; set; }

        [JsonProperty("EnvironmentalDamageEmployeeId")]
        public dynamic EnvironmentalDamageEmployeeId { get; set; }

        [JsonProperty("EnvironmentalDamageContractorId")]
        public dynamic EnvironmentalDamageContractorId { get; set; }

        [JsonProperty("EnvironmentalDamageContractorName")]
        public dynamic EnvironmentalDamageContractorName { get; set; }

        [JsonProperty("EnvironmentalDamageContractorWorkTypeId")]
        public dynamic EnvironmentalDamageContractorWorkTypeId { get; set; }

        [JsonProperty("EnvironmentalDamageContractorWorkTypeName")]
        public dynamic EnvironmentalDamageContractorWorkTypeName { get; set; }

        /// <summary>
        /// Held apart from IsWitnessReportInitiated further down; the two keys are read and written
        /// on their own.
        /// </summary>
        [JsonProperty("IsWitnessReport")]
        public bool IsWitnessReport { get; set; }

        [JsonProperty("IsEmergency")]
        public bool IsEmergency { get; set; }

        [JsonProperty("IsReportOnBehalfOfEmployee")]
        public bool IsReportOnBehalfOfEmployee { get; set; }

        [JsonProperty("EnvironmentalDamageUnknownAsset")]
        public bool EnvironmentalDamageUnknownAsset { get; set; }

        [JsonProperty("EnvironmentalDamageWithCompanyAsset")]
        public bool EnvironmentalDamageWithCompanyAsset { get; set; }

        [JsonProperty("EnvironmentalDamageWithThirdPartyAsset")]
        public bool EnvironmentalDamageWithThirdPartyAsset { get; set; }

        [JsonProperty("SecurityIncidentWithCompanyAsset")]
        public bool SecurityIncidentWithCompanyAsset { get; set; }

        /// <summary>
        /// Nullable, unlike SecurityIncidentWithCompanyAsset just above: a missing key leaves null
        /// here but false there. Payloads must spell the key exactly as written; Json.NET tolerates
        /// case differences when reading, but not different spelling.
        /// </summary>
        [JsonProperty("SecurityIncidentWithWithThirdPartyAsset")]
        public bool? SecurityIncidentWithWithThirdPartyAsset { get; set; }

        /// <summary>
        /// Non-nullable long, so it is 0 when the key is missing; the Facilities array that could
        /// describe it is ignored by JSON.
        /// </summary>
        [JsonProperty("FacilityId")]
        public long FacilityId { get; set; }

        [JsonProperty("StatementId")]
        public long StatementId { get; set; }

        [JsonProperty("Type")]
        public long Type { get; set; }

        /// <summary>
        /// Risk, RiskSeverity and RiskLikelyHood are three separate dynamic values; nothing here
        /// computes Risk from the other two.
        /// </summary>
        [JsonProperty("Risk")]
        public dynamic Risk { get; set; }

        [JsonProperty("RiskSeverity")]
        public dynamic RiskSeverity { get; set; }

        [JsonProperty("RiskLikelyHood")]
        public dynamic RiskLikelyHood { get; set; }

        /// <summary>
        /// The DateTimeOffset keeps the offset read from the JSON text. A missing key leaves
        /// default(DateTimeOffset), and a JSON null fails as described for Id.
        /// </summary>
        [JsonProperty("IncidentDate")]
        public DateTimeOffset IncidentDate { get; set; }

        [JsonProperty("IncidentLocationDetail")]
        public dynamic IncidentLocationDetail { get; set; }

        [JsonProperty("FacilityLocationId")]
        public long FacilityLocationId { get; set; }

        [JsonProperty("IncidentUserLocation")]
        public dynamic IncidentUserLocation { get; set; }

        [JsonProperty("IncidentLocation")]
        public dynamic IncidentLocation { get; set; }

        [JsonProperty("IncidentPreventionText")]
        public dynamic IncidentPreventionText { get; set; }

        [JsonProperty("InvestigationSummary")]
        public dynamic InvestigationSummary { get; set; }

        [JsonProperty("IncidentTrackingId")]
        public dynamic IncidentTrackingId { get; set; }

        /// <summary>
        /// There are six fixed crew slots and no list, each under its own key; a seventh crew value
        /// has nowhere to go in this class.
        /// </summary>
        [JsonProperty("IncidentCrew1")]
        public dynamic IncidentCrew1 { get; set; }

        [JsonProperty("IncidentCrew2")]
        public dynamic IncidentCrew2 { get; set; }

        [JsonProperty("IncidentCrew3")]
        public dynamic IncidentCrew3 { get; set; }

        [JsonProperty("IncidentCrew4")]
        public dynamic IncidentCrew4 { get; set; }

        [JsonProperty("IncidentCrew5")]
        public dynamic IncidentCrew5 { get; set; }

        [JsonProperty("IncidentCrew6")]
        public dynamic IncidentCrew6 { get; set; }        

        /// <summary>
        /// These category flags are dynamic, not bool: a JSON true arrives as a boxed bool, so if
        /// (IsInjury) works, but a JSON null or a missing key leaves null, and then the same if
        /// throws at run time. InjuryExists above is a separate bool? and is not tied to this.
        /// </summary>
        [JsonProperty("IsInjury")]
        public dynamic IsInjury { get; set; }

        [JsonProperty("IsPropertyDamage")]
        public dynamic IsPropertyDamage { get; set; }

        [JsonProperty("IsSecurityThreat")]
        public dynamic IsSecurityThreat { get; set; }

        [JsonProperty("IsEnvironmentalDamage")]
        public dynamic IsEnvironmentalDamage { get; set; }

        [JsonProperty("WorkDisruptedPeriod")]
        public dynamic WorkDisruptedPeriod { get; set; }

        [JsonProperty("IsHazMatSpilled")]
        public dynamic IsHazMatSpilled { get; set; }

        [JsonProperty("IsHazMatRanOffSite")]
        public dynamic IsHazMatRanOffSite { get; set; }

        [JsonProperty("IsHazMatReleasedIntoAir")]
        public dynamic IsHazMatReleasedIntoAir { get; set; }

        [JsonProperty("IsHazMatMadeContactOrInhaled")]
        public dynamic IsHazMatMadeContactOrInhaled { get; set; }

        [JsonProperty("IsHazMatExplosion")]
        public dynamic IsHazMatExplosion { get; set; }

        [JsonProperty("HazMatText")]
        public dynamic HazMatText { get; set; }

        [JsonProperty("HazMatCountry")]
        public dynamic HazMatCountry { get; set; }

        [JsonProperty("HazMatNearestCity")]
        public dynamic HazMatNearestCity { get; set; }

        /// <summary>
        /// The hazardous-material amount, option and unit id values are stored apart from one
        /// another, and no unit conversion or total is worked out here.
        /// </summary>
        [JsonProperty("HazMatAmountReleasedOption")]
        public dynamic HazMatAmountReleasedOption { get; set; }

        [JsonProperty("EnvironmentalDamageAssetOption")]
        public dynamic EnvironmentalDamageAssetOption { get; set; }

        [JsonProperty("HazMatAmountReleasedEstimate")]
        public dynamic HazMatAmountReleasedEstimate { get; set; }

        [JsonProperty("HazMatAmountReleasedProvide")]
        public dynamic HazMatAmountReleasedProvide { get; set; }

        [JsonProperty("HazMatAmountRecovered")]
        public dynamic HazMatAmountRecovered { get; set; }

        [JsonProperty("HazMatAmountRecoveredUnitId")]
        public dynamic HazMatAmountRecoveredUnitId { get; set; }

        /// <summary>
        /// Length, width and depth are whole-number long? values that stay null when not given.
        /// HazMatAmountCalculating below is a non-nullable long that is not computed from them
        /// here: setting 2, 3 and 4 leaves it at whatever it held before.
        /// </summary>
        [JsonProperty("HazMatLength")]
        public long? HazMatLength { get; set; }

        [JsonProperty("HazMatWidth")]
        public long? HazMatWidth { get; set; }

        [JsonProperty("HazMatDepth")]
        public long? HazMatDepth { get; set; }

        /// <summary>
        /// Non-nullable, so it reads as 0 when the key is missing, and a JSON null fails as
        /// described for Id.
        /// </summary>
        [JsonProperty("HazMatAmountCalculating")]
        public long HazMatAmountCalculating { get; set; }

        [JsonProperty("IsHazMatRecovered")]
        public dynamic IsHazMatRecovered { get; set; }

        [JsonProperty("IsHazMatEnterWater")]
        public dynamic IsHazMatEnterWater { get; set; }

        [JsonProperty("HazMatAmountEnterWater")]
        public dynamic HazMatAmountEnterWater { get; set; }

        [JsonProperty("HazMatAmountEnterWaterUnitId")]
        public dynamic HazMatAmountEnterWaterUnitId { get; set; }

        [JsonProperty("HazMatWater")]
        public dynamic HazMatWater { get; set; }

        [JsonProperty("IsHazMatContained")]
        public dynamic IsHazMatContained { get; set; }

        [JsonProperty("HazMatContained")]
        public dynamic HazMatContained { get; set; }

        [JsonProperty("HazMatAmountReleased")]
        public dynamic HazMatAmountReleased { get; set; }

        [JsonProperty("HazMatAmountReleasedUnitId")]
        public dynamic HazMatAmountReleasedUnitId { get; set; }

        [JsonProperty("EnvironmentalDamageDescribing")]
        public dynamic EnvironmentalDamageDescribing { get; set; }

        [JsonProperty("DamageExtent")]
        public dynamic DamageExtent { get; set; }

        [JsonProperty("IncidentActivity")]
        public dynamic IncidentActivity { get; set; }

        [JsonProperty("IncidentActivityDescription")]
        public dynamic IncidentActivityDescription { get; set; }

        [JsonProperty("ObservationType")]
        public string ObservationType { get; set; }

        /// <summary>
        /// A typed nested object that stays null when the key is missing.
        /// </summary>
        [JsonProperty("BodyParts")]
        public BodyPartsModel BodyParts { get; set; }

        /// <summary>
        /// Json.NET gives JsonIgnore priority over JsonProperty, so this array is never read or
        /// written and its key name is never used. After a round trip through JSON it comes back
        /// null and must be set again from code.
        /// </summary>
        [JsonIgnore]
        [JsonProperty("Facilities")]
        public Facility[] Facilities { get; set; }

        /// <summary>
        /// Ignored like Facilities: it always comes back null from deserializing.
        /// </summary>
        [JsonIgnore]
        [JsonProperty("FacilityLocations")]
        public FacilityLocation[] FacilityLocations { get; set; }

        /// <summary>
        /// Dynamic: a JSON array here arrives as a JArray, not as a typed list.
        /// </summary>
        [JsonProperty("Files")]
        public dynamic Files { get; set; }

        [JsonProperty("PropertyDamageBy")]
        public dynamic PropertyDamageBy { get; set; }

        [JsonProperty("IsWitnessReportInitiated")]
        public bool IsWitnessReportInitiated { get; set; }

        /// <summary>
        /// Stored apart from the TreatedBy flags further down; setting one does not update the
        /// other.
        /// </summary>
        [JsonProperty("InjuryTreatments")]
        public dynamic InjuryTreatments { get; set; }

        [JsonProperty("SuggestionIdea")]
        public dynamic SuggestionIdea { get; set; }

        [JsonProperty("EnvironmentalDamagePersonInvolved")]
        public dynamic EnvironmentalDamagePersonInvolved { get; set; }

        [JsonProperty("EnvironmentalDamagePhoneNumber")]
        public dynamic EnvironmentalDamagePhoneNumber { get; set; }


        [JsonProperty("InjuryContractorIdPersonInvolved")]
        public dynamic InjuryContractorIdPersonInvolved { get; set; }

        [JsonProperty("InjuryContractorIdPhoneNumber")]
        public dynamic InjuryContractorIdPhoneNumber { get; set; }

        [JsonProperty("PropertyOwnedByPersonInvolved")]
        public dynamic PropertyOwnedByPersonInvolved { get; set; }

        [JsonProperty("PropertyOwnedByPhoneNumber")]
        public dynamic PropertyOwnedByPhoneNumber { get; set; }

        [JsonProperty("SecurityContractorIdPersonInvolved")]
        public dynamic SecurityContractorIdPersonInvolved { get; set; }

        [JsonProperty("SecurityContractorIdPhoneNumber")]
        public dynamic SecurityContractorIdPhoneNumber { get; set; }

        /// <summary>
        /// Each element is shaped by its own JSON token, so a JSON object element arrives as a
        /// JObject, not as a typed unit.
        /// </summary>
        [JsonProperty("HazMatUnits")]
        public dynamic[] HazMatUnits { get; set; }

        [JsonProperty("IsMotorVehicleAccident")]
        public dynamic IsMotorVehicleAccident { get; set; }

        [JsonProperty("IsTherePoliceReport")]
        public dynamic IsTherePoliceReport { get; set; }

        [JsonProperty("PoliceReportNumber")]
        public dynamic PoliceReportNumber { get; set; }

        [JsonProperty("PoliceIssuingAgency")]
        public dynamic PoliceIssuingAgency { get; set; }

        [JsonProperty("PoliceOfficersName")]
        public dynamic PoliceOfficersName { get; set; }

        [JsonProperty("PoliceOfficersContactInfo")]
        public dynamic PoliceOfficersContactInfo { get; set; }

        [JsonProperty("PoliceOfficersContactInfoISOCode")]
        public dynamic PoliceOfficersContactInfoISOCode { get; set; }

        /// <summary>
        /// The blank line between the attribute and the property does not detach the attribute; it
        /// still applies to IsThereCitation.
        /// </summary>
        [JsonProperty("IsThereCitation")]

        public dynamic IsThereCitation { get; set; }
        
        /// <summary>
        /// The ids are int, so a JSON number outside the Int32 range makes deserialization fail
        /// rather than wrap around. This list is kept apart from CompanyCitationImages further
        /// down, and neither is updated when the other changes.
        /// </summary>
        [JsonProperty("CompanyCitationImageIds")]
        public List<int> CompanyCitationImageIds { get; set; }

        [JsonProperty("DriverCitationImageIds")]
        public List<int> DriverCitationImageIds { get; set; }

        [JsonProperty("IsThereDriverCitation")]
        public dynamic IsThereDriverCitation { get; set; }

        [JsonProperty("AreThereWitnesses")]
        public dynamic AreThereWitnesses { get; set; }

        [JsonProperty("TrafficConditionValue")]
        public dynamic TrafficConditionValue { get; set; }

        /// <summary>
        /// Each element becomes a StatementMotorVehicleModel; the list is null when the key is
        /// missing.
        /// </summary>
        [JsonProperty("StatementMotorVehicles")]
        public List<StatementMotorVehicleModel> StatementMotorVehicles { get; set; }

        /// <summary>
        /// These asset and category arrays are serialized, unlike the Contractors and Employees
        /// arrays below, which are ignored.
        /// </summary>
        [JsonProperty("MotorVehicleAssetCategories")]
        public dynamic[] MotorVehicleAssetCategories { get; set; }

        [JsonProperty("TrailerAssetCategories")]
        public dynamic[] TrailerAssetCategories { get; set; }

        [JsonProperty("MotorVehicleAssets")]
        public dynamic[] MotorVehicleAssets { get; set; }

        [JsonProperty("TrailerAssets")]
        public dynamic[] TrailerAssets { get; set; }

        /// <summary>
        /// Stored apart from the dynamic AreThereWitnesses flag above; an empty list does not clear
        /// that flag.
        /// </summary>
        [JsonProperty("StatementWitnesses")]
        public List<StatementWitnessesProperties> StatementWitnesses { get; set; }

        /// <summary>
        /// Ignored by JSON like Facilities. The serialized tags live in ObservationTags further
        /// down, and nothing copies values between the two.
        /// </summary>
        [JsonIgnore]
        [JsonProperty("ObservationTagList")]
        public ObservationTagList[] ObservationTagList { get; set; }

        /// <summary>
        /// A nullable flag; the contractor id, name and work type name below are not cleared when
        /// it is false or null.
        /// </summary>
        [JsonProperty("SpecificContractorInvolved")]
        public bool? SpecificContractorInvolved { get; set; }

        [JsonProperty("SpecificContractorId")]
        public dynamic SpecificContractorId { get; set; }

        [JsonProperty("SpecificContractorName")]
        public dynamic SpecificContractorName { get; set; }

        [JsonProperty("SpecificContractorWorkTypeName")]
        public dynamic SpecificContractorWorkTypeName { get; set; }

        [JsonProperty("SpecificPersonInvolved")]
        public dynamic SpecificPersonInvolved { get; set; }

        [JsonProperty("SpecificPersonPhoneNumber")]
        public dynamic SpecificPersonPhoneNumber { get; set; }

        /// <summary>
        /// The attribute still applies across the blank line; this ISO code is dynamic, unlike the
        /// four string ISO codes near the top.
        /// </summary>
        [JsonProperty("SpecificPersonPhoneNumberISOCode")]

        public dynamic SpecificPersonPhoneNumberISOCode { get; set; }

        [JsonProperty("PreventativeActionDescription")]
        public dynamic PreventativeActionDescription { get; set; }

        /// <summary>
        /// Files and their ids are kept in two lists: adding an image here adds no id to
        /// PreventativeActionImagesIds, and the reverse is also true.
        /// </summary>
        [JsonProperty("PreventativeActionImages")]
        public List<FileApiModel> PreventativeActionImages { get; set; }

        [JsonProperty("PreventativeActionImagesIds")]
        public List<int> PreventativeActionImagesIds { get; set; }

        /// <summary>
        /// A non-nullable int with its own key, separate from the long Id; a missing key leaves 0.
        /// </summary>
        [JsonProperty("ReportDraftId")]
        public int ReportDraftId { get; set; }
       
        /// <summary>
        /// Ignored by JSON: it comes back null after deserializing, even if the payload has a
        /// "Contractors" key.
        /// </summary>
        [JsonIgnore]
        [JsonProperty("Contractors")]
        public Contractor[] Contractors { get; set; }

        /// <summary>
        /// Ignored by JSON like Contractors, and typed dynamic[], so each element's shape depends
        /// on the code that fills it.
        /// </summary>
        [JsonIgnore]
        [JsonProperty("Employees")]
        public dynamic[] Employees { get; set; }

        /// <summary>
        /// These Other values are dynamic and sit beside the bool flags of their groups; none of
        /// them is derived from the flags.
        /// </summary>
        [JsonProperty("IllnessIsOther")]
        public dynamic IllnessIsOther { get; set; }

        [JsonProperty("DamagedOther")]
        public dynamic DamagedOther { get; set; }

        [JsonProperty("ContributionOfOther")]
        public dynamic ContributionOfOther { get; set; }

        [JsonProperty("ContributionReleaseOfOther")]
        public dynamic ContributionReleaseOfOther { get; set; }

        [JsonProperty("ThreatIsOther")]
        public dynamic ThreatIsOther { get; set; }
        [JsonProperty("InjuryIsOther")]
        public dynamic InjuryIsOther { get; set; }

        [JsonProperty("InjuryByOther")]
        public dynamic InjuryByOther { get; set; }

        [JsonProperty("WeatherConditionOther")]
        public dynamic WeatherConditionOther { get; set; }

        [JsonProperty("RoadConditionOther")]
        public dynamic RoadConditionOther { get; set; }

        /// <summary>
        /// Serialized, unlike ObservationTagList above, so this is the tag array that survives a
        /// JSON round trip.
        /// </summary>
        [JsonProperty("ObservationTags")]
        public dynamic[] ObservationTags { get; set; }

        /// <summary>
        /// Each illness flag is a separate bool that defaults to false when its key is missing;
        /// nothing here makes them exclusive.
        /// </summary>
        [JsonProperty("IllnessIsSkinDisorder")]
        public bool IllnessIsSkinDisorder { get; set; }

        [JsonProperty("IllnessIsRespiratoryDisorder")]
        public bool IllnessIsRespiratoryDisorder { get; set; }

        [JsonProperty("IllnessIsSensitization")]
        public bool IllnessIsSensitization { get; set; }

        [JsonProperty("IllnessIsCardiovascular")]
        public bool IllnessIsCardiovascular { get; set; }

        [JsonProperty("IllnessIsCns")]
        public bool IllnessIsCns { get; set; }

        [JsonProperty("IllnessIsChronicDiseaseOrCondition")]
        public bool IllnessIsChronicDiseaseOrCondition { get; set; }

        [JsonProperty("IllnessIsHearingLoss")]
        public bool IllnessIsHearingLoss { get; set; }

        [JsonProperty("IllnessIsPoisoning")]
        public bool IllnessIsPoisoning { get; set; }

        [JsonProperty("IllnessIsAllergicReaction")]
        public bool IllnessIsAllergicReaction { get; set; }

        [JsonProperty("InjuryIsSorenessPain")]
        public bool InjuryIsSorenessPain { get; set; }

        [JsonProperty("InjuryIsStrainSprain")]
        public bool InjuryIsStrainSprain { get; set; }

        [JsonProperty("InjuryIsAbrasionCutPunctionLaceration")]
        public bool InjuryIsAbrasionCutPunctionLaceration { get; set; }

        [JsonProperty("InjuryIsBruiseContusion")]
        public bool InjuryIsBruiseContusion { get; set; }

        [JsonProperty("InjuryIsIrritation")]
        public bool InjuryIsIrritation { get; set; }

        [JsonProperty("InjuryIsBurn")]
        public bool InjuryIsBurn { get; set; }

        [JsonProperty("InjuryIsForeignBody")]
        public bool InjuryIsForeignBody { get; set; }

        /// <summary>
        /// The road and weather flags are not exclusive: RoadClearDry and RoadIcy can both be true,
        /// and nothing here rejects that.
        /// </summary>
        [JsonProperty("RoadClearDry")]
        public bool RoadClearDry { get; set; }

        [JsonProperty("RoadSlickWet")]
        public bool RoadSlickWet { get; set; }

        [JsonProperty("RoadIcy")]
        public bool RoadIcy { get; set; }

        [JsonProperty("RoadLooseDebris")]
        public bool RoadLooseDebris { get; set; }

        [JsonProperty("WeatherClear")]
        public bool WeatherClear { get; set; }

        [JsonProperty("WeatherFoggy")]
        public bool WeatherFoggy { get; set; }

        [JsonProperty("WeatherNight")]
        public bool WeatherNight { get; set; }

        [JsonProperty("WeatherCloudy")]
        public bool WeatherCloudy { get; set; }

        [JsonProperty("WeatherRainy")]
        public bool WeatherRainy { get; set; }

        [JsonProperty("WeatherWindy")]
        public bool WeatherWindy { get; set; }

        [JsonProperty("WeatherSnowy")]
        public bool WeatherSnowy { get; set; }

        /// <summary>
        /// Each injury-cause flag is read on its own; a draft can carry any mix of them, from none
        /// to all.
        /// </summary>
        [JsonProperty("InjuryByOverExertionStrain")]
        public bool InjuryByOverExertionStrain { get; set; }

        [JsonProperty("InjuryBySlipTripFall")]
        public bool InjuryBySlipTripFall { get; set; }

        [JsonProperty("InjuryByContactWithObject")]
        public bool InjuryByContactWithObject { get; set; }

        [JsonProperty("InjuryByGettingStruck")]
        public bool InjuryByGettingStruck { get; set; }

        [JsonProperty("InjuryByContactOrInhalationOfHazMat")]
        public bool InjuryByContactOrInhalationOfHazMat { get; set; }
        

        [JsonProperty("InjuryByRepetitiveMotion")]
        public bool InjuryByRepetitiveMotion { get; set; }

        [JsonProperty("InjuryByAnimalBiteSting")]
        public bool InjuryByAnimalBiteSting { get; set; }

        [JsonProperty("InjuryByExtremeTemperatures")]
        public bool InjuryByExtremeTemperatures { get; set; }

        /// <summary>
        /// The threat flags are stored on their own, with ThreatIsOther above as the only free
        /// value for the group.
        /// </summary>
        [JsonProperty("ThreatIsTheftLossOfComputerEquipment")]
        public bool ThreatIsTheftLossOfComputerEquipment { get; set; }

        [JsonProperty("ThreatIsTheftLossOfVehicle")]
        public bool ThreatIsTheftLossOfVehicle { get; set; }

        [JsonProperty("ThreatIsTheftLossOfOtherEquipment")]
        public bool ThreatIsTheftLossOfOtherEquipment { get; set; }

        [JsonProperty("ThreatIsTrespassing")]
        public bool ThreatIsTrespassing { get; set; }

        [JsonProperty("ThreatIsArson")]
        public bool ThreatIsArson { get; set; }

        [JsonProperty("ThreatIsVandalism")]
        public bool ThreatIsVandalism { get; set; }

        [JsonProperty("ThreatIsHostileEncounter")]
        public bool ThreatIsHostileEncounter { get; set; }

        [JsonProperty("ThreatIsAssault")]
        public bool ThreatIsAssault { get; set; }

        [JsonProperty("ThreatIsSexualAssault")]
        public bool ThreatIsSexualAssault { get; set; }

        /// <summary>
        /// TreatedByNone is just another bool, so it can be true at the same time as
        /// TreatedByHospitalization; nothing here clears the others.
        /// </summary>
        [JsonProperty("TreatedByFirstAidOnSite")]
        public bool TreatedByFirstAidOnSite { get; set; }

        [JsonProperty("TreatedByProfessional")]
        public bool TreatedByProfessional { get; set; }

        [JsonProperty("TreatedByHospitalization")]
        public bool TreatedByHospitalization { get; set; }

        [JsonProperty("TreatedByNone")]
        public bool TreatedByNone { get; set; }

        /// <summary>
        /// The contribution flags are independent bools, with ContributionOfOther as the only
        /// dynamic value for the group.
        /// </summary>
        [JsonProperty("ContributionOfWorkProcedurePractice")]
        public bool ContributionOfWorkProcedurePractice { get; set; }

        [JsonProperty("ContributionOfInspectionMaintenanceProcedures")]
        public bool ContributionOfInspectionMaintenanceProcedures { get; set; }

        [JsonProperty("ContributionOfInadequateResources")]
        public bool ContributionOfInadequateResources { get; set; }

        [JsonProperty("ContributionOfEquipmentTools")]
        public bool ContributionOfEquipmentTools { get; set; }

        [JsonProperty("ContributionOfEnvironmentalFactors")]
        public bool ContributionOfEnvironmentalFactors { get; set; }

        [JsonProperty("ContributionOfDrugsAlcohol")]
        public bool ContributionOfDrugsAlcohol { get; set; }

        [JsonProperty("ContributionOfComplacency")]
        public bool ContributionOfComplacency { get; set; }

        [JsonProperty("ContributionOfDistractionDeviceActivity")]
        public bool ContributionOfDistractionDeviceActivity { get; set; }

        /// <summary>
        /// The release-cause flags form their own group, separate from the contribution flags
        /// above, with ContributionReleaseOfOther as their free value.
        /// </summary>
        [JsonProperty("ContributionReleaseOfCorrosion")]
        public bool ContributionReleaseOfCorrosion { get; set; }

        [JsonProperty("ContributionReleaseOfOverfill")]
        public bool ContributionReleaseOfOverfill { get; set; }

        [JsonProperty("ContributionReleaseOfConnectionFailure")]
        public bool ContributionReleaseOfConnectionFailure { get; set; }

        [JsonProperty("ContributionReleaseOfProceduralError")]
        public bool ContributionReleaseOfProceduralError { get; set; }

        [JsonProperty("ContributionReleaseOfStruckBy")]
        public bool ContributionReleaseOfStruckBy { get; set; }

        [JsonProperty("ContributionReleaseOfOverpressure")]
        public bool ContributionReleaseOfOverpressure { get; set; }

        [JsonProperty("ContributionReleaseOfEquipmentFailure")]
        public bool ContributionReleaseOfEquipmentFailure { get; set; }

        [JsonProperty("ContributionReleaseOfWeatherRelated")]
        public bool ContributionReleaseOfWeatherRelated { get; set; }

        [JsonProperty("ContributionReleaseOfExplosion")]
        public bool ContributionReleaseOfExplosion { get; set; }

        [JsonProperty("ContributionReleaseOfExternalFactors")]
        public bool ContributionReleaseOfExternalFactors { get; set; }

        [JsonProperty("InvolvedWithHighEnergy")]
        public bool InvolvedWithHighEnergy { get; set; }

        [JsonProperty("InvolvedWithWorkAtElevation")]
        public bool InvolvedWithWorkAtElevation { get; set; }

        [JsonProperty("InvolvedWithLockoutTagout")]
        public bool InvolvedWithLockoutTagout { get; set; }

        [JsonProperty("InvolvedWithMaterialHandlingLifting")]
        public bool InvolvedWithMaterialHandlingLifting { get; set; }

        [JsonProperty("InvolvedWithVehicleMobileEquipment")]
        public bool InvolvedWithVehicleMobileEquipment { get; set; }

        [JsonProperty("InvolvedWithConfinedSpace")]
        public bool InvolvedWithConfinedSpace { get; set; }

        [JsonProperty("InvolvedWithOverheadWork")]
        public bool InvolvedWithOverheadWork { get; set; }

        /// <summary>
        /// InvolvedWithNone does not clear the other InvolvedWith flags, and they do not clear it.
        /// </summary>
        [JsonProperty("InvolvedWithNone")]
        public bool InvolvedWithNone { get; set; }

        [JsonProperty("WorkingDuringUnexpectedInspectionMaintenance")]
        public bool WorkingDuringUnexpectedInspectionMaintenance { get; set; }

        [JsonProperty("WorkingDuringUnusualNonRoutineWork")]
        public bool WorkingDuringUnusualNonRoutineWork { get; set; }

        [JsonProperty("WorkingDuringShutdownStartUp")]
        public bool WorkingDuringShutdownStartUp { get; set; }

        [JsonProperty("WorkingDuringProcessUpsetAbnormalCondition")]
        public bool WorkingDuringProcessUpsetAbnormalCondition { get; set; }

        [JsonProperty("WorkingDuringUnscheduledWorkNoPrePlanning")]
        public bool WorkingDuringUnscheduledWorkNoPrePlanning { get; set; }

        [JsonProperty("WorkingDuringOvertimeExtendedHours")]
        public bool WorkingDuringOvertimeExtendedHours { get; set; }

        /// <summary>
        /// As with InvolvedWithNone, this can be true alongside any WorkingDuring flag.
        /// </summary>
        [JsonProperty("WorkingDuringSituationsNo")]
        public bool WorkingDuringSituationsNo { get; set; }

        /// <summary>
        /// The key must be sent spelled exactly as written; renaming the C# property would not
        /// change it.
        /// </summary>
        [JsonProperty("DamagedBuldingStructure")]
        public bool DamagedBuldingStructure { get; set; }

        [JsonProperty("DamagedVehicle")]
        public bool DamagedVehicle { get; set; }

        [JsonProperty("DamagedMobileHeavyEquipment")]
        public bool DamagedMobileHeavyEquipment { get; set; }

        [JsonProperty("DamagedToolsParts")]
        public bool DamagedToolsParts { get; set; }

        [JsonProperty("DamagedProcessEquipment")]
        public bool DamagedProcessEquipment { get; set; }

        [JsonProperty("DamagedUtility")]
        public bool DamagedUtility { get; set; }

        [JsonProperty("DamagedRawMaterialsFinishedProduct")]
        public bool DamagedRawMaterialsFinishedProduct { get; set; }

        [JsonProperty("DamagedFloorsWalls")]
        public bool DamagedFloorsWalls { get; set; }

        [JsonProperty("DamagedAppliances")]
        public bool DamagedAppliances { get; set; }

        [JsonProperty("DamagedCutleryDishesGlass")]
        public bool DamagedCutleryDishesGlass { get; set; }

        [JsonProperty("DamagedFurniture")]
        public bool DamagedFurniture { get; set; }

        /// <summary>
        /// A typed object kept apart from AudioId and AudioDuration; setting one leaves the others
        /// unchanged.
        /// </summary>
        [JsonProperty("Audio")]
        public AudioInfo Audio { get; set; }

        /// <summary>
        /// Each image list is null when its key is missing and is kept apart from any id list.
        /// </summary>
        [JsonProperty("Images")]
        public List<FileApiModel> Images { get; set; }

        [JsonProperty("MotorVehicleImages")]
        public List<FileApiModel> MotorVehicleImages { get; set; }

        [JsonProperty("TrailerImages")]
        public List<FileApiModel> TrailerImages { get; set; }

        [JsonProperty("CompanyCitationImages")]
        public List<FileApiModel> CompanyCitationImages { get; set; }

        [JsonProperty("DriverCitationImages")]
        public List<FileApiModel> DriverCitationImages { get; set; }

        /// <summary>
        /// Dynamic, while the motor vehicle action flags below are bools; none of them is derived
        /// from the others.
        /// </summary>
        [JsonProperty("MotorVehicleActionOther")]
        public dynamic MotorVehicleActionOther { get; set; }

        [JsonProperty("MotorVehicleActionHighway")]
        public bool MotorVehicleActionHighway { get; set; }

        /// <summary>
        /// The attribute still applies across the blank line.
        /// </summary>
        [JsonProperty("MotorVehicleActionCityStreets")]

        public bool MotorVehicleActionCityStreets { get; set; }

        [JsonProperty("MotorVehicleActionParkingLot")]
        public bool MotorVehicleActionParkingLot { get; set; }

        [JsonProperty("MotorVehicleActionBackingUp")]
        public bool MotorVehicleActionBackingUp { get; set; }

        [JsonProperty("MotorVehicleActionOffRoad")]
        public bool MotorVehicleActionOffRoad { get; set; }

        [JsonProperty("MotorVehicleActionParked")]
        public bool MotorVehicleActionParked { get; set; }

        /// <summary>
        /// A string rather than a bool, so its value is the JSON text itself and is null when the
        /// key is missing; code has to compare it as text.
        /// </summary>
        [JsonProperty("WerePreventativeActionsTaken")]
        public string WerePreventativeActionsTaken { get; set; }
    }
}
