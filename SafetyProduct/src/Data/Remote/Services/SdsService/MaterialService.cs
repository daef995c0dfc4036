/*
 * Calls the API for safety data sheet material data. Each method returns the service's response,
 * or null if the request throws.
 */
using SafetyProduct.Data.Remote.Services.ClientLocators;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SafetyProduct.Data.WebServices;
using System.Net.Http;
using SafetyProduct.Models.SDS;

namespace SafetyProduct.Data.Remote.Services.SdsService
{
    public class MaterialService : BaseHttpService<FendenexClientLocator>, IMaterialService
    {
        public MaterialService(FendenexClientLocator clientLocator) : base(clientLocator)
        {

        }

        /// <summary>
        /// Puts the material id in the request path and returns the PDF document the server sends
        /// back.
        /// </summary>
        public async Task<IResponseData<SDSDocument>> GetPDFStreamAsync(int materailId)
        {
            IResponseData<SDSDocument> resp = null;
            try
            {
                 resp = await GetAsync<SDSDocument>($"/getsdspdf/{materailId}");
            }
            catch (Exception e)
            {
                
            }
            return resp;
        }

        public async Task<IResponseData<SDSResponseModel>> GetSdsAsync(SDSSearchModel sDSSearchModel)
        {
            IResponseData<SDSResponseModel> resp = null;
            try
            {

                // Sends the search model as a JSON body and passes null for the second argument.
                resp = await PostAsync<SDSResponseModel>("/api/SDSMaterials/loadData", null, new JsonContent(sDSSearchModel));
            }
            catch (Exception ex)
            {

            }
            return resp;
        }

        public async Task<IResponseData<List<SdsFacilityFilterModel>>> GetSDSFacilitiesAsync()
        {
            IResponseData<List<SdsFacilityFilterModel>> resp = null;
            try
            {
                // Loads the facility list that the SDS search can filter by.
                resp = await GetAsync<List<SdsFacilityFilterModel>>("/getSdsFacilities");
            }
            catch (Exception ex)
            {

            }
            return resp;
        }
    }
}
