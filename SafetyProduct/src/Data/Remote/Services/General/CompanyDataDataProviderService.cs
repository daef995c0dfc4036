/*
 * Fetches company reference data from the remote API: facilities, mapped to domain models, and two
 * checkbox option lists cached in the local database. GetOptionsAsync is the shared path for both
 * option lists. It asks only for changes since the last sync time kept in Preferences, merges them
 * into the cached list, and saves the result. Callers always get the cached copy back, and offline
 * they get whatever cache is already there. The Preferences key and the table type passed in keep
 * each list's sync time and cache apart from the other list's.
 */
using Newtonsoft.Json;
using SafetyProduct.Contracts.Services;
using SafetyProduct.Data.Mappers;
using SafetyProduct.Data.Remote.Services.ClientLocators;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Helpers.Extentions;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Models;
using SafetyProduct.Models.DomainModels.General;
using SafetyProduct.Models.RemoteModels.General;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace SafetyProduct.Data.Remote.Services.General
{
    public class CompanyDataDataProviderService : BaseHttpService<FendenexClientLocator>, ICompanyDataProviderService
    {
        public CompanyDataDataProviderService(FendenexClientLocator clientLocator) : base(clientLocator)
        {

        }

        public async Task<IResponseData<List<FacilityModel>>> GetAllFacilitiesAsync()
        {
            IResponseData<List<FacilityModelRmt>> resp = null;
            try
            {
                resp = await GetAsync<List<FacilityModelRmt>>(HttpMethods.GetFacilities);
                if (resp == null || !resp.IsSuccess || resp.Data == null) return null;
                var response = resp;
                var facilitiesList = resp.Data?.Select(f => f.ToDomain()).ToList();
                return MapResponseDataToDomain(response, facilitiesList);
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        public Task<IResponseData<List<InfinityCheckboxModel>>> GetInvolvedWorkingSituationOptionsAsync()
        {
            return GetOptionsAsync<InvolveOptionsDb>
                (HttpMethods.GetInvolveWorkingSituationOptions, "lastTimeRequestInvolveWorkingSituationOptions");
        }

        public async Task<IResponseData<List<InfinityCheckboxModel>>> GetContributionOptionsAsync()
        {
            return await GetOptionsAsync<ContributionOptionsDb>
                (HttpMethods.GetContributionOptions, "lastTimeRequestContributionOptions");
        }

        /// <summary>
        /// Without a network connection the server is skipped and the cached list, if any, is
        /// returned. A failed request returns its code and error message with no data. Returns null
        /// when nothing is cached or an exception is thrown.
        /// </summary>
        private async Task<IResponseData<List<InfinityCheckboxModel>>> GetOptionsAsync<T>(string url, string lastSyncKey) where T : OptionsDbModel, new()
        {
            try
            {
                if (WebServices.WebServices.HasNetworkConnection())
                {
                    // DateTime.MinValue means this list has never been synced, so it marks the
                    // first full download.
                    var lastRequestedDateTime = Preferences.Get(lastSyncKey, DateTime.MinValue);
                    if (lastRequestedDateTime != DateTime.MinValue)
                    {
                        // A delta request, where the server is expected to send only items changed
                        // since the stored sync time.
                        url = $"{url}?lastRequestedDate={lastRequestedDateTime.ToApiDateTimeOffset()}";
                    }
                    else
                    {
                        // With no sync time recorded, any leftover cache is cleared so that the
                        // full download below replaces it rather than merging into it.
                        DataAccess.Instance.DeleteTable<T>();
                    }

                    var resp = await GetAsync<ItemsPaginationRequestModel<InfinityCheckboxModel>>(url);
                    if (resp.IsSuccess && resp.Data?.Values != null)
                    {
                        // SaveOptions keeps a single row per table, so the last row holds the
                        // whole cached list as JSON.
                        var itemFromDb = DataAccess.Instance.GetItems<T>()?.LastOrDefault();
                        if (itemFromDb != null)
                        {
                            var toSave = JsonConvert.DeserializeObject<List<InfinityCheckboxModel>>(DataAccess.Instance.GetItems<T>().LastOrDefault().Data);
                            // Merges each returned item by Id. A changed item replaces its old
                            // copy, and an inactive one drops out. Example: cache [1 active, 2
                            // active] plus delta [2 inactive, 3 active] gives [1, 3].
                            foreach (var infinityCheckboxModel in resp.Data.Values)
                            {
                                var toDelete = toSave.FirstOrDefault(x => x.Id == infinityCheckboxModel.Id);
                                if (toDelete != null)
                                {
                                    toSave.Remove(toDelete);
                                }

                                if (infinityCheckboxModel.IsActive)
                                {
                                    toSave.Add(infinityCheckboxModel);
                                }

                                toSave = toSave.Where(x => x.IsActive).ToList();
                            }

                            SaveOptions<T>(toSave);
                        }
                        else
                        {
                            SaveOptions<T>(resp.Data.Values);
                        }

                        // The sync time is stored only after a successful save, so a failed
                        // request is retried from the same point next time.
                        Preferences.Set(lastSyncKey, DateTime.UtcNow);
                    }
                    else
                    {
                        return new ResponseData<List<InfinityCheckboxModel>>(resp.Code)
                        {
                            ErrorMessage = resp.ErrorMessage
                        };
                    }
                }

                // Reached both after a successful sync and when offline, so callers always read
                // from the local cache.
                var itemModel = DataAccess.Instance.GetItems<T>().LastOrDefault();
                if (itemModel != null)
                {
                    var data = JsonConvert.DeserializeObject<List<InfinityCheckboxModel>>(itemModel.Data);
                    return new ResponseData<List<InfinityCheckboxModel>>(EResponseCode.Ok)
                    {
                        Data = data
                    };
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }

            return null;
        }

        /// <summary>
        /// Replaces the table's contents with one row holding the active options serialized as
        /// JSON. Inactive entries are never stored.
        /// </summary>
        private static void SaveOptions<T>(List<InfinityCheckboxModel> options) where T : OptionsDbModel, new()
        {
            DataAccess.Instance.DeleteTable<T>();
            options = options.Where(x => x.IsActive).ToList();
            var data = JsonConvert.SerializeObject(options);
            var toSave = new T()
            {
                Data = data
            };
            DataAccess.Instance.SaveItem(toSave);
        }
    }
}
