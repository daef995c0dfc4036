/*
 * Contract for the signed-in user: reading status and current settings, saving settings, and
 * sending device data. It also handles phone verification, where a code is sent (optionally as a
 * resend) and then validated against the country codes and phone number.
 */
using System.Threading.Tasks;
using SafetyProduct.Legacy.Data.WebServices.ResponseObjects;

namespace SafetyProduct.Data.Remote.Services.User
{
    public interface IUserSettingsService
    {
        Task<IResponseData<UserStatusResponse>> GetLoginUserStatusAsync();
        Task<IResponseData<UserSettingsModelResponse>> GetUserCurrentSettingsSettingsAsync();
        Task<IResponseData<bool?>> SaveUserSettingsAsync(UserSettingsModelResponse userSettingsModel);
        Task SendDeviceDataAsync();
        Task<IResponseData<bool?>> SendVerificationCodeAsync(string countryCode, string phoneNumber, bool isResendCode = false);
        Task<IResponseData<bool?>> ValidateVerificationCodeAsync(string countryCode, string phoneNumber, string code, string isoCountryCode);
    }
}
