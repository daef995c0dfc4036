/*
 * Builds a comma-separated string of body part names for the injury areas selected in the shared
 * report data that also appear in the front or back image lists, keeping selection order.
 */
using SafetyProduct.Enums;
using SafetyProduct.Legacy.Data.Audit;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SafetyProduct.Helpers
{
    public static class BodyPickerHelper
    {
        public static string CreateInjuriesString(List<int> frontImages, List<int> backImages)
        {
            string injuryList = string.Empty;

            foreach (InjuryArea area in ReportData.SharedInstance.SelectedInjuryAreas)
            {
                // The image lists hold the enum value minus one, so area 3 matches index 2; the
                // trailing ", " is removed below, and no match gives an empty string.
                if (frontImages.Contains((int)area - 1) || backImages.Contains((int)area - 1))
                {
                    injuryList += EnumHelper.BodyPartsToName(area);
                    injuryList += ", ";
                }
            }

            if (injuryList.Length > 0)
            {
                injuryList = injuryList.Remove(injuryList.Length - 2);
            }

            return injuryList;
        }
    }
}
