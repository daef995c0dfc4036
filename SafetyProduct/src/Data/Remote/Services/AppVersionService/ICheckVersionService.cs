/*
 * Contract whose single call asynchronously returns a response wrapping a list of VersionModel
 * entries.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SafetyProduct.Models;

namespace SafetyProduct.Data.Remote.Services.AppVersionService
{
    public interface ICheckVersionService
    {
        Task<IResponseData<List<VersionModel>>> GetLoginUserStatusAsync();
    }
}
