/*
 * Contract for four sync calls: forms, saved forms, assets and employee data.
 */
using System.Threading.Tasks;

namespace SafetyProduct.Data.WebServices.Remote.Services.SyncDataService
{
    public interface ISyncDataService
    {
        Task SyncFormsAsync();
        Task SyncSavedFormsAsync();
        Task SyncAssetsAsync();
        Task SyncEmployeeDataAsync();
    }
}
