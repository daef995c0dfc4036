/*
 * Declares fetches of company settings, observation tags, picker data and users; none of them
 * returns a value to the caller.
 */
using System.Threading.Tasks;

namespace SafetyProduct.Contracts.Services
{
    public interface ICompanyDataService
    {
        Task GetCompanySettingsAsync();
        Task GetObservationTagsAsync();
        Task GetFillDataForPickersAsync();
        Task GetUsersListAsync();
        Task GetFillDataForPickersLocalizationDependingAsync();
    }
}
