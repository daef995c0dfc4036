/*
 * Holds two fixed maps from statement property keys to values, one named for a yes answer to the
 * injury question and one for no. Every key in the yes map also appears in the no map, so applying
 * no after yes overwrites all that yes set. Both are static fields shared by every caller, so
 * changing an entry changes it for all of them.
 */
using System.Collections.Generic;
using SafetyProduct.Legacy.Data.Audit;

namespace SafetyProduct.Helpers
{
    public static class InjuryQuestionHelper
    {
        #region Question Dependencies Properties Set
        /// <summary>
        /// Yes records an injury to the reporter: self true, employee false and InjuryExists true,
        /// with IsInjury set to the Yes constant rather than a bool. Keys such as third party or
        /// fatality are not listed, so this map gives no value for them.
        /// </summary>
        public static Dictionary<string, object> PropertiesSetOnYes = new Dictionary<string, object>
                {
                    {StatementProperties.IsInjury, StatementProperties.Yes},
                    {StatementProperties.InjuryHappenedToSelf, true},
                    {StatementProperties.InjuryHappenedToEmployee, false},
                    {StatementProperties.InjuryExists, true},
                };

        /// <summary>
        /// No resets the whole injury section. IsInjury and IsFatality take the No constant and the
        /// injured employee id becomes null. Every flag for who was hurt, injury and illness
        /// presence, injury kind, cause, treatment and illness kind becomes false. Values therefore
        /// mix constants, bools and null, and a reader of this map must handle each type.
        /// </summary>
        public static Dictionary<string, object> PropertiesSetOnNo = new Dictionary<string, object>
                {
                    {StatementProperties.IsInjury, StatementProperties.No},
                    {StatementProperties.IsFatality, StatementProperties.No},
                    {StatementProperties.InjuryHappenedToSelf, false},
                    {StatementProperties.InjuryHappenedToEmployee, false},
                    {StatementProperties.InjuryHappenedToEmployeeId, null},
                    {StatementProperties.InjuryHappenedToThirdParty, false},

                    {StatementProperties.IllnessExists, false},
                    {StatementProperties.InjuryExists, false},

                    {StatementProperties.InjuryIsSorenessPain, false},
                    {StatementProperties.InjuryIsStrainSprain, false},
                    {StatementProperties.InjuryIsAbrasionCutPunctionLaceration, false},
                    {StatementProperties.InjuryIsBruiseContusion, false},
                    {StatementProperties.InjuryIsIrritation, false},
                    {StatementProperties.InjuryIsBurn, false},
                    {StatementProperties.InjuryIsForeignBody, false},
                    {StatementProperties.InjuryIsOther, false},

                    // injury by
                    {StatementProperties.InjuryByOverExertionStrain, false},
                    {StatementProperties.InjuryByRepetitiveMotion, false},
                    {StatementProperties.InjuryBySlipTripFall, false},
                    {StatementProperties.InjuryByContactWithObject, false},
                    {StatementProperties.InjuryByGettingStruck, false},
                    {StatementProperties.InjuryByContactOrInhalationOfHazMat, false},
                    {StatementProperties.InjuryByOther, false},
                    {StatementProperties.InjuryByAnimalBiteSting, false},
                    {StatementProperties.InjuryByExtremeTemperatures, false},

                    // treated by
                    {StatementProperties.TreatedByFirstAidOnSite, false},
                    {StatementProperties.TreatedByProfessional, false},
                    {StatementProperties.TreatedByHospitalization, false},
                    {StatementProperties.TreatedByNone, false},

                    {StatementProperties.IllnessIsSkinDisorder, false},
                    {StatementProperties.IllnessIsRespiratoryDisorder, false},
                    {StatementProperties.IllnessIsSensitization, false},
                    {StatementProperties.IllnessIsCardiovascular, false},
                    {StatementProperties.IllnessIsCns, false},
                    {StatementProperties.IllnessIsChronicDiseaseOrCondition, false},
                    {StatementProperties.IllnessIsHearingLoss, false},
                    {StatementProperties.IllnessIsPoisoning, false},
                    {StatementProperties.IllnessIsAllergicReaction, false},
                    {StatementProperties.IllnessIsOther, false},
                };
        #endregion
  }
}
