using System.Collections.Generic;
using SafetyProduct.Models.UserSettings;

namespace SafetyProduct.Legacy.Data.WebServices.ResponseObjects
{
    public class UserSettingsModelResponse
    {
        public int? LanguageId { get; set; }

        public List<NameApiModel> Languages { get; set; }
    }
}
