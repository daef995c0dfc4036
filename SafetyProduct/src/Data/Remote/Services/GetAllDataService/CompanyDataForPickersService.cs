/*
 * Supplies picker data: asset categories, answer types and units come straight from the API, while
 * employees come from the local database. Each remote call returns the service's response, or null
 * if the request throws. Employee data is refreshed by a sync service that is resolved from the
 * application's Prism container.
 */
using Prism.Ioc;
using SafetyProduct.Contracts.Services;
using SafetyProduct.Data.Remote.Services.ClientLocators;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Data.WebServices.Remote.Services.SyncDataService;
using SafetyProduct.Data.WebServices.Response_Objects;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Legacy.Data.WebServices.ResponseObjects;
using SafetyProduct.Models.DomainModels.Audit;
using SafetyProduct.Models.RemoteModels.General;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SafetyProduct.Data.Remote.Services.GetAllDataService
{
	public class CompanyDataForPickersService : BaseHttpService<FendenexClientLocator>, ICompanyDataForPickersService
    {
        private readonly ISyncDataService _syncDataService;

        public CompanyDataForPickersService(FendenexClientLocator clientLocator) : base(clientLocator)
        {
            // Requires Application.Current to be the App with its container already built when
            // this service is constructed.
            _syncDataService = ((App)Application.Current).Container.Resolve<ISyncDataService>();
        }

        private bool isGoingToSync = false;

        public async Task<IResponseData<List<AssetCategoryModelRmt>>> GetAssetCategoryAsync()
        {
            IResponseData<List<AssetCategoryModelRmt>> resp = null;
            try
            {
                resp = await GetAsync<List<AssetCategoryModelRmt>>($"getAssetCategories");
                return resp;
            }
            catch (Exception e)
            {
                return resp;
            }
        }

        /// <summary>
        /// Starts the employee sync without awaiting it, then returns whatever employee rows are
        /// stored locally at that moment, always marked Ok.
        /// </summary>
        public async Task<IResponseData<List<EmployeeResponse>>> GetEmployessAsync()
        {
            _syncDataService.SyncEmployeeDataAsync();
            return new ResponseData<List<EmployeeResponse>>(DataAccess.Instance.GetItems<EmployeeResponse>(), EResponseCode.Ok);

        }

        public async Task<IResponseData<List<AnswerTypeModel>>> GetGetAnswerTypesAsync()
        {
            IResponseData<List<AnswerTypeModel>> resp = null;
            try
            {
                resp = await GetAsync<List<AnswerTypeModel>>($"GetAnswerTypes");
                return resp;
            }
            catch (Exception e)
            {
                return resp;
            }
        }

        public async Task<IResponseData<List<UnitsResponse>>> GetAllUnitsAsync()
        {
            IResponseData<List<UnitsResponse>> resp = null;
            try
            {
                resp = await GetAsync<List<UnitsResponse>>($"GetUnits");
                return resp;
            }
            catch (Exception e)
            {
                return resp;
            }
        }
    }
}
