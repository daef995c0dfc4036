/*
 * Contract that saves a language choice by id and returns a nullable bool response.
 */
using System.Threading.Tasks;

namespace SafetyProduct.Data.Remote.Services
{
    public interface ILanguageSettingsService
    {
        Task<IResponseData<bool?>> SaveLanguageAsync(int languageId);
    }
}
