/*
 * Gathers the string keys for statement and report fields into one static class, with nested
 * static classes grouping the keys by topic. Each key's value is its own identifier spelled out,
 * so nameof on a constant yields the same text as its value. The class holds no state and no
 * methods; it only supplies constants. C# copies a const value into every place that uses it at
 * compile time, so another assembly sees a changed value only after it is rebuilt.
 */
namespace SafetyProduct.Legacy.Data.Audit
{
    /// <summary>
    /// Outer keys are kept in ordinal, case-sensitive order, which is why SIFTypeValue sits ahead
    /// of SecurityContractorId and DamageIsRepairable ahead of DamagedAppliances. The nested
    /// classes follow the same order by class name, so a new key belongs at its sorted place.
    /// </summary>
    public static class StatementProperties
    {
        /// <summary>
        /// Nine ContributionOf keys, Complacency through WorkProcedurePractice. ContributionOfOther
        /// sits in the middle by sort order rather than at the end.
        /// </summary>
        public const string ContributionOfComplacency = "ContributionOfComplacency";
        public const string ContributionOfDistractionDeviceActivity = "ContributionOfDistractionDeviceActivity";
        public const string ContributionOfDrugsAlcohol = "ContributionOfDrugsAlcohol";
        public const string ContributionOfEnvironmentalFactors = "ContributionOfEnvironmentalFactors";
        public const string ContributionOfEquipmentTools = "ContributionOfEquipmentTools";
        public const string ContributionOfInadequateResources = "ContributionOfInadequateResources";
        public const string ContributionOfInspectionMaintenanceProcedures = "ContributionOfInspectionMaintenanceProcedures";
        public const string ContributionOfOther = "ContributionOfOther";
        public const string ContributionOfWorkProcedurePractice = "ContributionOfWorkProcedurePractice";
        /// <summary>
        /// ContributionOptions shares the Contribution prefix but neither the Of nor the ReleaseOf
        /// part, so any selection of keys by the prefix ContributionOf or ContributionReleaseOf
        /// leaves it out.
        /// </summary>
        public const string ContributionOptions = "ContributionOptions";
        /// <summary>
        /// Eleven ContributionReleaseOf keys form a set separate from the ContributionOf keys
        /// above. The two Other keys are different strings: ContributionOfOther and
        /// ContributionReleaseOfOther.
        /// </summary>
        public const string ContributionReleaseOfConnectionFailure = "ContributionReleaseOfConnectionFailure";
        public const string ContributionReleaseOfCorrosion = "ContributionReleaseOfCorrosion";
        public const string ContributionReleaseOfEquipmentFailure = "ContributionReleaseOfEquipmentFailure";
        public const string ContributionReleaseOfExplosion = "ContributionReleaseOfExplosion";
        public const string ContributionReleaseOfExternalFactors = "ContributionReleaseOfExternalFactors";
        public const string ContributionReleaseOfOther = "ContributionReleaseOfOther";
        public const string ContributionReleaseOfOverfill = "ContributionReleaseOfOverfill";
        public const string ContributionReleaseOfOverpressure = "ContributionReleaseOfOverpressure";
        public const string ContributionReleaseOfProceduralError = "ContributionReleaseOfProceduralError";
        public const string ContributionReleaseOfStruckBy = "ContributionReleaseOfStruckBy";
        public const string ContributionReleaseOfWeatherRelated = "ContributionReleaseOfWeatherRelated";
        public const string DamageExtent = "DamageExtent";
        public const string DamageIsDestroyed = "DamageIsDestroyed";
        public const string DamageIsIDontKnow = "DamageIsIDontKnow";
        public const string DamageIsMinorUsableAsIs = "DamageIsMinorUsableAsIs";
        public const string DamageIsRepairable = "DamageIsRepairable";
        /// <summary>
        /// Fourteen Damaged keys, one per item kind plus DamagedAssetCategoryId and DamagedAssetId.
        /// These are plain strings, so matching them by retyped text instead of the constant fails
        /// on any one-letter difference.
        /// </summary>
        public const string DamagedAppliances = "DamagedAppliances";
        public const string DamagedAssetCategoryId = "DamagedAssetCategoryId";
        public const string DamagedAssetId = "DamagedAssetId";
        public const string DamagedBuldingStructure = "DamagedBuldingStructure";
        public const string DamagedCutleryDishesGlass = "DamagedCutleryDishesGlass";
        public const string DamagedFloorsWalls = "DamagedFloorsWalls";
        public const string DamagedFurniture = "DamagedFurniture";
        public const string DamagedMobileHeavyEquipment = "DamagedMobileHeavyEquipment";
        public const string DamagedOther = "DamagedOther";
        public const string DamagedProcessEquipment = "DamagedProcessEquipment";
        public const string DamagedRawMaterialsFinishedProduct = "DamagedRawMaterialsFinishedProduct";
        public const string DamagedToolsParts = "DamagedToolsParts";
        public const string DamagedUtility = "DamagedUtility";
        public const string DamagedVehicle = "DamagedVehicle";
        /// <summary>
        /// Three Disrupted keys, one per length of disruption. WorkDisruptedPeriod is a separate
        /// key filed under W by sort order.
        /// </summary>
        public const string DisruptedLessThanTwoHours = "DisruptedLessThanTwoHours";
        public const string DisruptedMoreThanADay = "DisruptedMoreThanADay";
        public const string DisruptedRestOfDay = "DisruptedRestOfDay";
        /// <summary>
        /// EnvironmentalDamage keys for contractor, employee, person, phone and asset details. The
        /// ISO code key for EnvironmentalDamagePhoneNumber is kept in the nested PhoneCodes class.
        /// </summary>
        public const string EnvironmentalDamageContractorId = "EnvironmentalDamageContractorId";
        public const string EnvironmentalDamageContractorName = "EnvironmentalDamageContractorName";
        public const string EnvironmentalDamageContractorWorkTypeName = "EnvironmentalDamageContractorWorkTypeName";
        public const string EnvironmentalDamageDescribing = "EnvironmentalDamageDescribing";
        public const string EnvironmentalDamageEmployeeId = "EnvironmentalDamageEmployeeId";
        public const string EnvironmentalDamageEmployeeNameText = "EnvironmentalDamageEmployeeNameText";
        public const string EnvironmentalDamagePersonInvolved = "EnvironmentalDamagePersonInvolved";
        public const string EnvironmentalDamagePhoneNumber = "EnvironmentalDamagePhoneNumber";
        public const string EnvironmentalDamageUnknownAsset = "EnvironmentalDamageUnknownAsset";
        public const string EnvironmentalDamageWithCompanyAsset = "EnvironmentalDamageWithCompanyAsset";
        public const string EnvironmentalDamageWithThirdPartyAsset = "EnvironmentalDamageWithThirdPartyAsset";
        /// <summary>
        /// FacilitiesLocationId, FacilityId and FacilityLocationId are three distinct strings that
        /// differ only in Facilities versus Facility and in the Location part; each matches only
        /// its own text.
        /// </summary>
        public const string FacilitiesLocationId = "FacilitiesLocationId";
        public const string FacilityId = "FacilityId";
        public const string FacilityLocationId = "FacilityLocationId";
        /// <summary>
        /// Sixteen HazMat keys. Each amount key (EnterWater, Recovered, Released) has a companion
        /// key ending in UnitId, and Released also has Estimate and Provide variants.
        /// </summary>
        public const string HazMatAmountEnterWater = "HazMatAmountEnterWater";
        public const string HazMatAmountEnterWaterUnitId = "HazMatAmountEnterWaterUnitId";
        public const string HazMatAmountRecovered = "HazMatAmountRecovered";
        public const string HazMatAmountRecoveredUnitId = "HazMatAmountRecoveredUnitId";
        public const string HazMatAmountReleased = "HazMatAmountReleased";
        public const string HazMatAmountReleasedEstimate = "HazMatAmountReleasedEstimate";
        public const string HazMatAmountReleasedProvide = "HazMatAmountReleasedProvide";
        public const string HazMatAmountReleasedUnitId = "HazMatAmountReleasedUnitId";
        public const string HazMatContained = "HazMatContained";
        public const string HazMatCountry = "HazMatCountry";
        public const string HazMatDepth = "HazMatDepth";
        public const string HazMatLength = "HazMatLength";
        public const string HazMatNearestCity = "HazMatNearestCity";
        public const string HazMatText = "HazMatText";
        public const string HazMatWater = "HazMatWater";
        public const string HazMatWidth = "HazMatWidth";
        /// <summary>
        /// IllnessExists comes first, followed by ten IllnessIs keys. IllnessIsCns keeps its
        /// casing, so its value contains the mixed-case text Cns.
        /// </summary>
        public const string IllnessExists = "IllnessExists";
        public const string IllnessIsAllergicReaction = "IllnessIsAllergicReaction";
        public const string IllnessIsCardiovascular = "IllnessIsCardiovascular";
        public const string IllnessIsChronicDiseaseOrCondition = "IllnessIsChronicDiseaseOrCondition";
        public const string IllnessIsCns = "IllnessIsCns";
        public const string IllnessIsHearingLoss = "IllnessIsHearingLoss";
        public const string IllnessIsOther = "IllnessIsOther";
        public const string IllnessIsPoisoning = "IllnessIsPoisoning";
        public const string IllnessIsRespiratoryDisorder = "IllnessIsRespiratoryDisorder";
        public const string IllnessIsSensitization = "IllnessIsSensitization";
        public const string IllnessIsSkinDisorder = "IllnessIsSkinDisorder";
        /// <summary>
        /// Eight Incident keys for activity, date, location, prevention text and tracking id.
        /// IncidentLocation and IncidentUserLocation are separate strings.
        /// </summary>
        public const string IncidentActivity = "IncidentActivity";
        public const string IncidentActivityDescription = "IncidentActivityDescription";
        public const string IncidentDate = "IncidentDate";
        public const string IncidentLocation = "IncidentLocation";
        public const string IncidentLocationDetail = "IncidentLocationDetail";
        public const string IncidentPreventionText = "IncidentPreventionText";
        public const string IncidentTrackingId = "IncidentTrackingId";
        public const string IncidentUserLocation = "IncidentUserLocation";
        /// <summary>
        /// Nine InjuryBy keys, distinct from the eight InjuryIs keys further down. Each of the two
        /// sets has its own Other key: InjuryByOther and InjuryIsOther.
        /// </summary>
        public const string InjuryByAnimalBiteSting = "InjuryByAnimalBiteSting";
        public const string InjuryByContactOrInhalationOfHazMat = "InjuryByContactOrInhalationOfHazMat";
        public const string InjuryByContactWithObject = "InjuryByContactWithObject";
        public const string InjuryByExtremeTemperatures = "InjuryByExtremeTemperatures";
        public const string InjuryByGettingStruck = "InjuryByGettingStruck";
        public const string InjuryByOther = "InjuryByOther";
        public const string InjuryByOverExertionStrain = "InjuryByOverExertionStrain";
        public const string InjuryByRepetitiveMotion = "InjuryByRepetitiveMotion";
        public const string InjuryBySlipTripFall = "InjuryBySlipTripFall";
        /// <summary>
        /// The person and phone keys keep the Id infix, as in InjuryContractorIdPersonInvolved, so
        /// they sort right after InjuryContractorId rather than after InjuryContractorName.
        /// </summary>
        public const string InjuryContractorId = "InjuryContractorId";
        public const string InjuryContractorIdPersonInvolved = "InjuryContractorIdPersonInvolved";
        public const string InjuryContractorIdPhoneNumber = "InjuryContractorIdPhoneNumber";
        public const string InjuryContractorName = "InjuryContractorName";
        public const string InjuryContractorWorkTypeName = "InjuryContractorWorkTypeName";
        public const string InjuryExists = "InjuryExists";
        /// <summary>
        /// InjuryHappenedTo keys: three party suffixes (Employee, Self, ThirdParty), plus
        /// EmployeeId and Text. InjuryExists above and IsInjury further down are different strings
        /// from these.
        /// </summary>
        public const string InjuryHappenedToEmployee = "InjuryHappenedToEmployee";
        public const string InjuryHappenedToEmployeeId = "InjuryHappenedToEmployeeId";
        public const string InjuryHappenedToSelf = "InjuryHappenedToSelf";
        public const string InjuryHappenedToText = "InjuryHappenedToText";
        public const string InjuryHappenedToThirdParty = "InjuryHappenedToThirdParty";
        public const string InjuryIsAbrasionCutPunctionLaceration = "InjuryIsAbrasionCutPunctionLaceration";
        public const string InjuryIsBruiseContusion = "InjuryIsBruiseContusion";
        public const string InjuryIsBurn = "InjuryIsBurn";
        public const string InjuryIsForeignBody = "InjuryIsForeignBody";
        public const string InjuryIsIrritation = "InjuryIsIrritation";
        public const string InjuryIsOther = "InjuryIsOther";
        public const string InjuryIsSorenessPain = "InjuryIsSorenessPain";
        public const string InjuryIsStrainSprain = "InjuryIsStrainSprain";
        /// <summary>
        /// The plural InvolvedWorkingSituations and the singular InvolvedWorkingSituationOther are
        /// separate keys. Uppercase O sorts before lowercase s, which places the Other key first.
        /// </summary>
        public const string InvolvedWorkingSituationOther = "InvolvedWorkingSituationOther";
        public const string InvolvedWorkingSituations = "InvolvedWorkingSituations";
        /// <summary>
        /// Fourteen Is keys, from IsComplete to IsWitnessReport; five of them carry the HazMat
        /// infix. IsPropertyDamage is a different string from the PropertyDamage keys below.
        /// </summary>
        public const string IsComplete = "IsComplete";
        public const string IsEnvironmentalDamage = "IsEnvironmentalDamage";
        public const string IsFatality = "IsFatality";
        public const string IsHazMatEnterWater = "IsHazMatEnterWater";
        public const string IsHazMatExplosion = "IsHazMatExplosion";
        public const string IsHazMatMadeContactOrInhaled = "IsHazMatMadeContactOrInhaled";
        public const string IsHazMatRanOffSite = "IsHazMatRanOffSite";
        public const string IsHazMatSpilled = "IsHazMatSpilled";
        public const string IsIncognito = "IsIncognito";
        public const string IsInjury = "IsInjury";
        public const string IsMotorVehicleAccident = "IsMotorVehicleAccident";
        public const string IsPropertyDamage = "IsPropertyDamage";
        public const string IsSecurityThreat = "IsSecurityThreat";
        public const string IsWitnessReport = "IsWitnessReport";
        /// <summary>
        /// No and Yes are plain keys whose values are just those words. Sort order puts them at N
        /// and Y rather than side by side.
        /// </summary>
        public const string No = "No";
        /// <summary>
        /// ObservationType is a key of its own, followed by five keys that append a type word to
        /// it, from AtRiskBehavior to Suggestion.
        /// </summary>
        public const string ObservationType = "ObservationType";
        public const string ObservationTypeAtRiskBehavior = "ObservationTypeAtRiskBehavior";
        public const string ObservationTypePositiveBehavior = "ObservationTypePositiveBehavior";
        public const string ObservationTypeSecuritySocialConcern = "ObservationTypeSecuritySocialConcern";
        public const string ObservationTypeSubstandardCondition = "ObservationTypeSubstandardCondition";
        public const string ObservationTypeSuggestion = "ObservationTypeSuggestion";
        /// <summary>
        /// Two PreventativeAction keys; WerePreventativeActionsTaken shares the wording but sorts
        /// under W.
        /// </summary>
        public const string PreventativeActionDescription = "PreventativeActionDescription";
        public const string PreventativeActionImagesIds = "PreventativeActionImagesIds";
        public const string PropertyDamageContractorId = "PropertyDamageContractorId";
        public const string PropertyDamageContractorWorkTypeName = "PropertyDamageContractorWorkTypeName";
        public const string PropertyDamageDescription = "PropertyDamageDescription";
        /// <summary>
        /// Six PropertyOwnedBy keys: the owner kinds Company, Contractor and ThirdParty, plus
        /// ContractorName, PersonInvolved and PhoneNumber. The phone's ISO key is
        /// PhoneCodes.PropertyOwnedByPhoneNumberISOCode.
        /// </summary>
        public const string PropertyOwnedByCompany = "PropertyOwnedByCompany";
        public const string PropertyOwnedByContractor = "PropertyOwnedByContractor";
        public const string PropertyOwnedByContractorName = "PropertyOwnedByContractorName";
        public const string PropertyOwnedByPersonInvolved = "PropertyOwnedByPersonInvolved";
        public const string PropertyOwnedByPhoneNumber = "PropertyOwnedByPhoneNumber";
        public const string PropertyOwnedByThirdParty = "PropertyOwnedByThirdParty";
        public const string ReportDraftId = "ReportDraftId";
        public const string SIFTypeValue = "SIFTypeValue";
        /// <summary>
        /// The contractor name key is SecurityThreatContractorName, so it sorts after the
        /// SecurityIncident keys instead of next to SecurityContractorId.
        /// </summary>
        public const string SecurityContractorId = "SecurityContractorId";
        public const string SecurityContractorIdPersonInvolved = "SecurityContractorIdPersonInvolved";
        public const string SecurityContractorIdPhoneNumber = "SecurityContractorIdPhoneNumber";
        public const string SecurityContractorWorkTypeName = "SecurityContractorWorkTypeName";
        public const string SecurityIncidentWithCompanyAsset = "SecurityIncidentWithCompanyAsset";
        public const string SecurityIncidentWithWithThirdPartyAsset = "SecurityIncidentWithWithThirdPartyAsset";
        public const string SecurityThreatContractorName = "SecurityThreatContractorName";
        /// <summary>
        /// StatementMaterials and SuggestionIdea are standalone keys that belong to no prefix
        /// group.
        /// </summary>
        public const string StatementMaterials = "StatementMaterials";
        public const string SuggestionIdea = "SuggestionIdea";
        /// <summary>
        /// Ten ThreatIs keys; three of them are TheftLossOf variants, for computer equipment, other
        /// equipment and vehicle.
        /// </summary>
        public const string ThreatIsArson = "ThreatIsArson";
        public const string ThreatIsAssault = "ThreatIsAssault";
        public const string ThreatIsHostileEncounter = "ThreatIsHostileEncounter";
        public const string ThreatIsOther = "ThreatIsOther";
        public const string ThreatIsSexualAssault = "ThreatIsSexualAssault";
        public const string ThreatIsTheftLossOfComputerEquipment = "ThreatIsTheftLossOfComputerEquipment";
        public const string ThreatIsTheftLossOfOtherEquipment = "ThreatIsTheftLossOfOtherEquipment";
        public const string ThreatIsTheftLossOfVehicle = "ThreatIsTheftLossOfVehicle";
        public const string ThreatIsTrespassing = "ThreatIsTrespassing";
        public const string ThreatIsVandalism = "ThreatIsVandalism";
        /// <summary>
        /// Four TreatedBy keys, with TreatedByNone as a key in its own right.
        /// </summary>
        public const string TreatedByFirstAidOnSite = "TreatedByFirstAidOnSite";
        public const string TreatedByHospitalization = "TreatedByHospitalization";
        public const string TreatedByNone = "TreatedByNone";
        public const string TreatedByProfessional = "TreatedByProfessional";
        /// <summary>
        /// Type is a bare value. ObservationType and SIFTypeValue contain it but are different
        /// strings, so a substring match on Type would also hit them.
        /// </summary>
        public const string Type = "Type";
        /// <summary>
        /// The last outer keys: drugs or alcohol, preventative actions taken, what was damaged, who
        /// has property damage, work disrupted period, and Yes.
        /// </summary>
        public const string WereDrugsOrAlcohol = "WereDrugsOrAlcohol";
        public const string WerePreventativeActionsTaken = "WerePreventativeActionsTaken";
        public const string WhatWasDamaged = "WhatWasDamaged";
        public const string WhoHasPropertyDamage = "WhoHasPropertyDamage";
        public const string WorkDisruptedPeriod = "WorkDisruptedPeriod";
        public const string Yes = "Yes";

        /// <summary>
        /// The nested class name is not part of the value, so Police.PoliceReportNumber is just
        /// PoliceReportNumber. A nested key with the same text as an outer key would be the same
        /// string to any lookup. Citation holds two image-id keys and two IsThere keys.
        /// </summary>
        public static class Citation
        {
            public const string CompanyCitationImageIds = "CompanyCitationImageIds";
            public const string DriverCitationImageIds = "DriverCitationImageIds";
            public const string IsThereCitation = "IsThereCitation";
            public const string IsThereDriverCitation = "IsThereDriverCitation";
        }

        /// <summary>
        /// CompanyTag holds one key, and its value ObservationTags does not contain the class name.
        /// </summary>
        public static class CompanyTag
        {
            public const string ObservationTags = "ObservationTags";
        }

        /// <summary>
        /// Every ContractorInvolved key starts with Specific. The ISO key for
        /// SpecificPersonPhoneNumber is PhoneCodes.SpecificPersonPhoneNumberISOCode.
        /// </summary>
        public static class ContractorInvolved
        {
            public const string SpecificContractorId = "SpecificContractorId";
            public const string SpecificContractorInvolved = "SpecificContractorInvolved";
            public const string SpecificContractorName = "SpecificContractorName";
            public const string SpecificContractorWorkTypeName = "SpecificContractorWorkTypeName";
            public const string SpecificPersonInvolved = "SpecificPersonInvolved";
            public const string SpecificPersonPhoneNumber = "SpecificPersonPhoneNumber";
        }

        /// <summary>
        /// Forty-five vehicle keys, none of them prefixed with the class name. The WasDriving keys
        /// name four drivers: Self, AnotherEmployee, Contractor and ThirdParty.
        /// </summary>
        public static class MotorVehicleStatementProperties
        {
            public const string AnotherEmployeeId = "AnotherEmployeeId";
            public const string AnotherEmployeeWasDriving = "AnotherEmployeeWasDriving";
            public const string AssetCategoryId = "AssetCategoryId";
            public const string AssetId = "AssetId";
            /// <summary>
            /// Photo keys come in nine Description and ImageId pairs: Back, DriverLicense,
            /// DriverLicenseBack, Front, Insurance, InsuranceBack, LeftSide, RightSide and Vin.
            /// TrailerImages is plural and has no Description partner.
            /// </summary>
            public const string BackDescription = "BackDescription";
            public const string BackImageId = "BackImageId";
            public const string CompanyAsset = "CompanyAsset";
            public const string ContractorId = "ContractorId";
            public const string ContractorName = "ContractorName";
            public const string ContractorWasDriving = "ContractorWasDriving";
            public const string ContractorWorkTypeName = "ContractorWorkTypeName";
            public const string DamageDescription = "DamageDescription";
            public const string DriverLicenseBackDescription = "DriverLicenseBackDescription";
            public const string DriverLicenseBackImageId = "DriverLicenseBackImageId";
            public const string DriverLicenseDescription = "DriverLicenseDescription";
            public const string DriverLicenseImageId = "DriverLicenseImageId";
            public const string DriversContactInformation = "DriversContactInformation";
            public const string DriversName = "DriversName";
            public const string FrontDescription = "FrontDescription";
            public const string FrontImageId = "FrontImageId";
            public const string InsuranceBackDescription = "InsuranceBackDescription";
            public const string InsuranceBackImageId = "InsuranceBackImageId";
            public const string InsuranceDescription = "InsuranceDescription";
            public const string InsuranceImageId = "InsuranceImageId";
            public const string IsCompanyVehicle = "IsCompanyVehicle";
            public const string LeftSideDescription = "LeftSideDescription";
            public const string LeftSideImageId = "LeftSideImageId";
            public const string Make = "Make";
            public const string Model = "Model";
            public const string RightSideDescription = "RightSideDescription";
            public const string RightSideImageId = "RightSideImageId";
            public const string SelfWasDriving = "SelfWasDriving";
            public const string ThirdPartyWasDriving = "ThirdPartyWasDriving";
            /// <summary>
            /// The ISO keys for TowContactInfo and DriversContactInformation live in PhoneCodes,
            /// not in this class.
            /// </summary>
            public const string TowAddress = "TowAddress";
            public const string TowCompany = "TowCompany";
            public const string TowContactInfo = "TowContactInfo";
            /// <summary>
            /// Trailer keys mirror the vehicle's asset keys: TrailerCategoryId and TrailerId
            /// correspond to AssetCategoryId and AssetId, with WasTrailerAttached as the trailer's
            /// own flag.
            /// </summary>
            public const string TrailerCategoryId = "TrailerCategoryId";
            public const string TrailerDamageDescription = "TrailerDamageDescription";
            public const string TrailerId = "TrailerId";
            public const string TrailerImages = "TrailerImages";
            public const string VinDescription = "VinDescription";
            public const string VinImageId = "VinImageId";
            public const string WasTrailerAttached = "WasTrailerAttached";
            public const string WasVehicleTowed = "WasVehicleTowed";
            public const string Year = "Year";
        }

        /// <summary>
        /// Each PhoneCodes key repeats the name of a phone or contact key followed by ISOCode,
        /// except EnvironmentalDamagePhoneNumberISO, which ends in ISO; code that builds these
        /// names by appending a suffix must allow for that.
        /// </summary>
        public static class PhoneCodes
        {
            public const string ContactInfoISOCode = "ContactInfoISOCode";
            public const string DriversContactInformationISOCode = "DriversContactInformationISOCode";
            public const string EnvironmentalDamagePhoneNumberISO = "EnvironmentalDamagePhoneNumberISO";
            public const string InjuryPhoneNumberISOCode = "InjuryPhoneNumberISOCode";
            public const string PoliceOfficersContactInfoISOCode = "PoliceOfficersContactInfoISOCode";
            public const string PropertyOwnedByPhoneNumberISOCode = "PropertyOwnedByPhoneNumberISOCode";
            public const string SecurityPhoneNumberISOCode = "SecurityPhoneNumberISOCode";
            public const string SpecificPersonPhoneNumberISOCode = "SpecificPersonPhoneNumberISOCode";
            public const string TowContactInfoISOCode = "TowContactInfoISOCode";
        }

        /// <summary>
        /// Police report keys: a flag for whether a report exists, the issuing agency, the
        /// officer's name and contact info, and the report number.
        /// </summary>
        public static class Police
        {
            public const string IsTherePoliceReport = "IsTherePoliceReport";
            public const string PoliceIssuingAgency = "PoliceIssuingAgency";
            public const string PoliceOfficersContactInfo = "PoliceOfficersContactInfo";
            public const string PoliceOfficersName = "PoliceOfficersName";
            public const string PoliceReportNumber = "PoliceReportNumber";
        }

        /// <summary>
        /// Five road keys, each starting with Road. RoadConditionOther follows the same
        /// ConditionOther pattern as Weather.WeatherConditionOther.
        /// </summary>
        public static class RoadConditions
        {
            public const string RoadClearDry = "RoadClearDry";
            public const string RoadConditionOther = "RoadConditionOther";
            public const string RoadIcy = "RoadIcy";
            public const string RoadLooseDebris = "RoadLooseDebris";
            public const string RoadSlickWet = "RoadSlickWet";
        }

        /// <summary>
        /// IsWitness here is a different string from the outer IsWitnessReport, and EmployeeId is
        /// different from InjuryHappenedToEmployeeId.
        /// </summary>
        public static class StatementWitnessesProperties
        {
            public const string ContactInfo = "ContactInfo";
            public const string EmployeeId = "EmployeeId";
            public const string IsEmployee = "IsEmployee";
            public const string IsWitness = "IsWitness";
            public const string PersonName = "PersonName";
        }

        /// <summary>
        /// StructuralAsset holds one key, its class name followed by Id.
        /// </summary>
        public static class StructuralAsset
        {
            public const string StructuralAssetId = "StructuralAssetId";
        }

        /// <summary>
        /// Traffic holds only TrafficConditionValue.
        /// </summary>
        public static class Traffic
        {
            public const string TrafficConditionValue = "TrafficConditionValue";
        }

        /// <summary>
        /// Seven keys, each prefixed MotorVehicleAction; ParkingLot sorts after Parked.
        /// </summary>
        public static class VehicleAction
        {
            public const string MotorVehicleActionBackingUp = "MotorVehicleActionBackingUp";
            public const string MotorVehicleActionCityStreets = "MotorVehicleActionCityStreets";
            public const string MotorVehicleActionHighway = "MotorVehicleActionHighway";
            public const string MotorVehicleActionOffRoad = "MotorVehicleActionOffRoad";
            public const string MotorVehicleActionOther = "MotorVehicleActionOther";
            public const string MotorVehicleActionParked = "MotorVehicleActionParked";
            public const string MotorVehicleActionParkingLot = "MotorVehicleActionParkingLot";
        }

        /// <summary>
        /// Eight keys, each prefixed Weather, including WeatherNight and WeatherConditionOther.
        /// </summary>
        public static class Weather
        {
            public const string WeatherClear = "WeatherClear";
            public const string WeatherCloudy = "WeatherCloudy";
            public const string WeatherConditionOther = "WeatherConditionOther";
            public const string WeatherFoggy = "WeatherFoggy";
            public const string WeatherNight = "WeatherNight";
            public const string WeatherRainy = "WeatherRainy";
            public const string WeatherSnowy = "WeatherSnowy";
            public const string WeatherWindy = "WeatherWindy";
        }

        /// <summary>
        /// WitnessPass holds AreThereWitnesses and StatementWitnesses. StatementWitnessesProperties
        /// has a similar name but holds different keys.
        /// </summary>
        public static class WitnessPass
        {
            public const string AreThereWitnesses = "AreThereWitnesses";
            public const string StatementWitnesses = "StatementWitnesses";
        }
    }
}
