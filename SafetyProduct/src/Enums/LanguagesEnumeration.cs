/*
 * Eight interface languages, each member named by a locale code and tagged with a Description
 * attribute holding its English display name, such as Spanish for esUS.
 */
using System.ComponentModel;

namespace SafetyProduct.Enums
{
    public enum LanguagesEnumeration
    {
        [Description("English")]
        enUS,
        [Description("Spanish")]
        esUS,
        [Description("French")]
        frCA,
        [Description("German")]
        deDe,
        [Description("Russian")]
        ruRu,
        [Description("Chinese (Simplified)")]
        zhHans,
        [Description("Italian")]
        itIT,
        [Description("Portuguese")]
        ptPT
    }
}
