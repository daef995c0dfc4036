/*
 * Contract that loads company reference lists: asset categories, employees, answer types and
 * units. Each list has its own asynchronous call, and each result is wrapped in a response.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SafetyProduct.Data.WebServices.Response_Objects;
using SafetyProduct.Legacy.Data.WebServices.ResponseObjects;
using SafetyProduct.Models.DomainModels.Audit;
using SafetyProduct.Models.RemoteModels.General;

namespace SafetyProduct.Data.Remote.Services.GetAllDataService
{
    public interface ICompanyDataForPickersService
    {
        Task<IResponseData<List<AssetCategoryModelRmt>>> GetAssetCategoryAsync();
        Task<IResponseData<List<EmployeeResponse>>> GetEmployessAsync();
        Task<IResponseData<List<AnswerTypeModel>>> GetGetAnswerTypesAsync();
        Task<IResponseData<List<UnitsResponse>>> GetAllUnitsAsync();
    }
}
