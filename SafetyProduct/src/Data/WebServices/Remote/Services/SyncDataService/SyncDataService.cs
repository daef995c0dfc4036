/*
 * Keeps the local database and form repository in step with the remote web service for four kinds
 * of data: forms, saved forms, assets and employees. Each public sync method checks connectivity
 * and sets its own busy flag, so a call made while one of the same kind is still awaiting returns
 * at once. It then pulls data through PaginationSyncDataAsync or GetDataAsync and writes the
 * merged result locally. Last-request times kept in Preferences let later syncs ask only for
 * changes, and every failure is swallowed so callers never see an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SafetyProduct.Data.Repositories;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Data.WebServices.Response_Objects;
using SafetyProduct.Helpers.Extentions;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Legacy.Data.Models;
using SafetyProduct.Models.RemoteModels.General;
using Xamarin.Essentials;

namespace SafetyProduct.Data.WebServices.Remote.Services.SyncDataService
{
    public class SyncDataService : ISyncDataService
    {
        /// <summary>
        /// One re-entry flag per sync kind; each is set only after the network check passes and is
        /// cleared in that method's finally block.
        /// </summary>
        private bool _employeeSyncing;
        private bool _formsSyncing;
        private bool _assetsSyncing;
        private bool _savedFormsSyncing;

        public SyncDataService()
        {
        }

        public async Task SyncFormsAsync()
        {
            if (_formsSyncing) return;
            try
            {
                if (WebServices.HasNetworkConnection())
                {
                    _formsSyncing = true;

                    // Passing false keeps the pages in memory in Data instead of writing them to
                    // the database, because forms are merged into the repository below.
                    var syncDataResult = await PaginationSyncDataAsync<AuditForm>(HttpMethods.GetAllFormsPagination, "lastTimeRequestForm", false);
                    if (syncDataResult.IsDataUpdated)
                    {
                        if (syncDataResult?.Data?.Count > 0)
                        {
                            // Merge by ID: with stored IDs [1,2] and incoming [2,3], form 2 is
                            // replaced in place and 3 is appended, giving [1,2',3].
                            var forms = AuditFormRepository.SharedInstance.GetAllForms();
                            foreach (var updatedForm in syncDataResult.Data)
                            {
                                var existedForm = forms.FirstOrDefault(x => x.ID == updatedForm.ID);
                                if (existedForm != null)
                                {
                                    var index = forms.IndexOf(existedForm);
                                    forms[index] = updatedForm;
                                }
                                else
                                {
                                    forms.Add(updatedForm);
                                }
                            }

                            // remove forms
                            var inactiveForms = await GetInactiveForms();

                            // Inactive IDs are removed after the merge, so a form that arrived in
                            // this sync but is also listed as inactive is still dropped.
                            RemoveInactiveForms(inactiveForms, forms);

                            // The repository's new forms are flushed before the merged list is
                            // stored.
                            AuditFormRepository.SharedInstance.FlushNewForms();
                            AuditFormRepository.SharedInstance.StoreForms(forms);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // ignored
            }
            finally
            {
                _formsSyncing = false;
            }
        }

        public async Task SyncSavedFormsAsync()
        {
            if (_savedFormsSyncing) return;
            try
            {
                if (WebServices.HasNetworkConnection())
                {
                    _savedFormsSyncing = true;

                    // Only page 1 of saved forms is requested.
                    var data = await GetDataAsync<PageResult<AuditForm>>(HttpMethods.GetSavedFormsPagination + "?page=1");
                    if (data != null)
                    {
                        // Any non-null response clears the local saved-form table first, so an
                        // empty page leaves no saved forms stored locally.
                        DataAccess.Instance.DeleteTable<SavedAuditFormDb>();
                        if (data.Values?.Count > 0)
                        {
                            AuditFormRepository.SharedInstance.StoreSavedForms(data.Values.ToArray());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                //ignore
            }
            finally
            {
                _savedFormsSyncing = false;
            }
        }

        public async Task SyncAssetsAsync()
        {
            if (_assetsSyncing) return;
            try
            {
                if (WebServices.HasNetworkConnection())
                {
                    _assetsSyncing = true;

                    // Assets are upserted straight into the database by the paginator. Deleted
                    // assets are then removed, whether or not any page held data.
                    var assetData = await PaginationSyncDataAsync<AssetModelRmt>(HttpMethods.GetAssetsByPage, "lastTimeRequestAssets");
                    await RemoveInactiveAssetsAsync();
                }
            }
            catch (Exception ex)
            {
                // ignored
            }
            finally
            {
                _assetsSyncing = false;
            }
        }

        public async Task SyncEmployeeDataAsync()
        {
            if (_employeeSyncing) return;
            try
            {
                if (WebServices.HasNetworkConnection())
                {
                    _employeeSyncing = true;

                    // Employees are upserted into their table first. The table is then re-read,
                    // filtered and rewritten below.
                    var employeeData = await PaginationSyncDataAsync<EmployeeResponse>(HttpMethods.GetEmployeePagination, "lastTimeRequestEmployee");
                    if (employeeData.IsDataUpdated)
                    {
                        var dataList = DataAccess.Instance.GetItems<EmployeeResponse>();
                        // Only rows whose IsAcive flag is set are kept. Inactive employees
                        // disappear from the table when it is rewritten on the next two steps.
                        dataList = dataList?.Where(x => x.IsAcive).ToList();
                        if (dataList != null)
                        {
                            foreach (var item in dataList)
                            {
                                // FacilityName gets the ToString of the user facility whose
                                // FacilityId matches the employee's id as a string, or null when
                                // there is no match or no facility list.
                                item.FacilityName = ReportData.SharedInstance.UserFacilities?.FirstOrDefault(facility => facility.FacilityId == item.FacilityId.ToString())?.ToString();
                            }
                        }

                        DataAccess.Instance.DeleteTable<EmployeeResponse>();
                        DataAccess.Instance.InsertItems(dataList);
                    }
                }
            }
            catch (Exception ex)
            {
                // ignored
            }
            finally
            {
                _employeeSyncing = false;
            }
        }

        /// <summary>
        /// Asks the server for asset IDs deleted since the last stored request time, drops those
        /// rows from the cached asset list and rewrites the whole asset table.
        /// </summary>
        private static async Task RemoveInactiveAssetsAsync()
        {
            var assets = DataAccess.Instance.GetItems<AssetModelRmt>();
            var url = HttpMethods.GetDeletedAssets;
            var lastRequestedDate = Preferences.Get("lastTimeRequestDeletedAssets", DateTime.MinValue);
            // With no stored time, the date filter is left off and the server's full deleted list
            // is requested.
            if (lastRequestedDate != DateTime.MinValue)
            {
                url += $"?lastRequestedDate={lastRequestedDate.ToApiDateTimeOffset()}";
            }

            var inactiveAssets = await GetDataAsync<IntArrayModel>(url);
            // A failed request (null) or zero total records returns here, and the stored request
            // time is left unchanged.
            if (inactiveAssets == null || inactiveAssets.TotalRecords == 0)
            {
                return;
            }

            if (inactiveAssets.Values != null && inactiveAssets.Values.Count > 0)
            {
                foreach (var assetId in inactiveAssets.Values)
                {
                    var existedAsset = assets.FirstOrDefault(x => x.ID == assetId);
                    if (existedAsset != null)
                    {
                        assets.Remove(existedAsset);
                    }
                }

                DataAccess.Instance.DeleteTable<AssetModelRmt>();
                DataAccess.Instance.InsertItems(assets);
            }

            // Storing DateTime.MinValue means the next call sends no lastRequestedDate filter.
            Preferences.Set("lastTimeRequestDeletedAssets", DateTime.MinValue);
        }

        /// <summary>
        /// Walks page=1, page=2, and so on until the server returns an empty page. With
        /// isNeedToSaveToDb each item is updated or inserted by ID, otherwise items are collected
        /// in result.Data. IsDataUpdated is true only if at least one page held items.
        /// </summary>
        private static async Task<PaginationResponseModel<T>> PaginationSyncDataAsync<T>(string originalUrl, string lastSyncDateKey, bool isNeedToSaveToDb = true) where T : DataItem, new()
        {
            // DateTime.MinValue is the sentinel for never synced. In that case the date query
            // parameter is omitted, so the first run fetches everything.
            var lastSyncDate = Preferences.Get(lastSyncDateKey, DateTime.MinValue);

            var result = new PaginationResponseModel<T>
            {
                Data = new List<T>()
            };

            try
            {

                var isContinue = true;
                var pageCount = 1;
                // Existing rows are read once before paging. An item that appears on two pages is
                // therefore inserted both times if it was not already in the table.
                var dbItems = new List<T>();
                if (isNeedToSaveToDb)
                {
                    dbItems = DataAccess.Instance.GetItems<T>();
                }

                while (isContinue)
                {
                    var url = $"{originalUrl}?page={pageCount}";
                    if (lastSyncDate != DateTime.MinValue)
                    {
                        url += $"&lastRequestedDate={lastSyncDate.ToApiDateTimeOffset()}";
                    }

                    var networkResult = await GetDataAsync<ItemsPaginationRequestModel<T>>(url);

                    // If the request fails, networkResult is null and reading Values throws. The
                    // catch then returns whatever was gathered and skips saving the new sync time.
                    pageCount++;

                    // Example: if pages 1 and 2 hold items and page 3 is empty, three requests are
                    // made and the loop ends on the third.
                    if (networkResult.Values.Count == 0)
                    {
                        break;
                    }

                    result.IsDataUpdated = true;

                    if (isNeedToSaveToDb)
                    {
                        foreach (var item in networkResult.Values)
                        {
                            var existingItem = dbItems.FirstOrDefault(x => x.ID == item.ID);
                            if (existingItem != null)
                            {
                                DataAccess.Instance.UpdateItem(item);
                            }
                            else
                            {
                                DataAccess.Instance.InsertItem(item);
                            }
                        }
                    }
                    else
                    {
                        result.Data.AddRange(networkResult.Values);
                    }
                }

                // set last sync date
                Preferences.Set(lastSyncDateKey, DateTime.UtcNow);
            }
            catch (Exception ex)
            {
                // ignored
            }

            return result;
        }

        private async Task<IntArrayModel> GetInactiveForms()
        {
            var url = HttpMethods.GetInactiveForms;
            return await GetDataAsync<IntArrayModel>(url);
        }

        private async Task<IntArrayModel> GetDeletedFormsAsync()
        {
            var url = HttpMethods.GetDeletedForms;
            return await GetDataAsync<IntArrayModel>(url);
        }

        /// <summary>
        /// Returns default(T) for no connection, a non-success status code or any exception,
        /// including a deserialization failure. Callers must treat null as no data.
        /// </summary>
        private static async Task<T> GetDataAsync<T>(string apiResource)
        {
            if (!WebServices.HasNetworkConnection())
            {
                return default;
            }

            try
            {
                // ConfigureAwait(false) means the code after this await need not resume on the
                // caller's context.
                var httpResponse = await WebServices.NewClient.GetAsync(apiResource).ConfigureAwait(false);
                if (httpResponse.IsSuccessStatusCode)
                {
                    using (var responseStringContent = httpResponse.Content)
                    {
                        return JsonConvert.DeserializeObject<T>(await responseStringContent.ReadAsStringAsync().ConfigureAwait(false));
                    }
                }

                return default;
            }
            catch (Exception ex)
            {
                return default;
            }
        }

        /// <summary>
        /// Removes from forms, in place, the first entry whose ID matches each inactive ID. A null
        /// or empty list leaves forms unchanged, and IDs not in the list are ignored.
        /// </summary>
        private static void RemoveInactiveForms(IntArrayModel inactiveForms, List<AuditForm> forms)
        {
            if (inactiveForms != null)
            {
                if (inactiveForms.Values != null && inactiveForms.Values.Count > 0)
                {
                    foreach (var formId in inactiveForms.Values)
                    {
                        var existedForm = forms.FirstOrDefault(x => x.ID == formId);
                        if (existedForm != null)
                        {
                            forms.Remove(existedForm);
                        }
                    }
                }
            }
        }
    }
}
