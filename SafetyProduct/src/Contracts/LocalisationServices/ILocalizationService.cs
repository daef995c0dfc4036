/*
 * Declares setting the current app language by a numeric language id.
 */
namespace SafetyProduct.Contracts.LocalisationServices
{
    public interface ILocalizationService
    {
        void SetCurrentLanguage(int languageId);
    }
}
