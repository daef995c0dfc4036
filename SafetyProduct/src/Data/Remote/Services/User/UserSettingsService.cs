/*
 * Handles the signed-in user's account calls. These cover reading login status, loading and saving
 * phone settings, reporting the device platform and app version at login, and two-step phone
 * verification: send a code, then validate it. Each call goes through the shared HTTP base class
 * with any payload serialized as JSON, and returns null when the call throws. SendDeviceDataAsync
 * returns nothing and does not use the server's reply.
 */
using System.Net.Http;
using System.Threading.Tasks;
using SafetyProduct.Data.Remote.Services.ClientLocators;
using SafetyProduct.Data.WebServices;
using Xamarin.Essentials;
using Xamarin.Forms;
using SafetyProduct.Legacy.Data.WebServices.ResponseObjects;
using SafetyProduct.Enums;
using SafetyProduct.Models;
using SafetyProduct.Models.UserSettings;

namespace SafetyProduct.Data.Remote.Services.User
{
    public class UserSettingsService : BaseHttpService<FendenexClientLocator>, IUserSettingsService
    {
        public UserSettingsService(FendenexClientLocator clientLocator) : base(clientLocator)
        {
        }

        public async Task<IResponseData<UserStatusResponse>> GetLoginUserStatusAsync()
        {
            IResponseData<UserStatusResponse> resp = null;
            try
            {
                // Reads login status from HttpMethods.GetUserStatus; the second argument is passed
                // as null.
                resp = await GetAsync<UserStatusResponse>(HttpMethods.GetUserStatus, null); 
            }
            catch (System.Exception e)
            {
                // ignored
            }

            return resp;
        }

        public async Task<IResponseData<UserSettingsModelResponse>> GetUserCurrentSettingsSettingsAsync()
        {
            IResponseData<UserSettingsModelResponse> resp = null;
            try
            {
                // Settings are read from and saved to the same HttpMethods.UserPhoneSettings path,
                // with GET here and POST in SaveUserSettingsAsync.
                resp = await GetAsync<UserSettingsModelResponse>(HttpMethods.UserPhoneSettings, null);
            }
            catch (System.Exception e)
            {
                // ignored
            }

            return resp;
        }

        public async Task<IResponseData<bool?>> SaveUserSettingsAsync(UserSettingsModelResponse userSettingsModel)
        {
            IResponseData<bool?> resp = null;
            try
            {
                var userSettingsJson = new JsonContent(userSettingsModel);
                // The whole settings model becomes the POST body, and the bool? in the reply
                // carries the server's result.
                resp = await PostAsync<bool?>(HttpMethods.UserPhoneSettings, null, userSettingsJson);
            }
            catch (System.Exception e)
            {
                // ignored
            }

            return resp;
        }

        public async Task SendDeviceDataAsync()
        {
            try
            {
                // Any runtime platform other than iOS is reported as Android, and MobileVersion is
                // the app version string from Xamarin.Essentials AppInfo.
                var jsonModel = new LoginApiModel
                {
                    DeviceType = Device.RuntimePlatform == Device.iOS ? DeviceTypes.iOS : DeviceTypes.Android,
                    MobileVersion = AppInfo.VersionString
                };

                var json = new JsonContent(jsonModel);

                // The int? reply is discarded, and any exception is caught, so the caller sees the
                // same completed task whether or not the post worked.
                await PostAsync<int?>("/api/LoginApi/Login", null, json);
            }
            catch (System.Exception e)
            {
                // ignored
            }

        }

        /// <summary>
        /// isResendCode defaults to false and is sent in the body together with the country code
        /// and phone number.
        /// </summary>
        public async Task<IResponseData<bool?>> SendVerificationCodeAsync(string countryCode, string phoneNumber,
            bool isResendCode = false)
        {
            IResponseData<bool?> resp = null;
            try
            {
                // The body is an anonymous object, so its property names are the parameter names
                // countryCode, phoneNumber and isResendCode.
                resp = await PostAsync<bool?>(HttpMethods.SendVerificationCode, null,
                    new JsonContent(new {countryCode, phoneNumber, isResendCode}));
            }
            catch (System.Exception e)
            {
                // ignored
            }

            return resp;
        }

        public async Task<IResponseData<bool?>> ValidateVerificationCodeAsync(string countryCode, string phoneNumber,
            string code, string isoCountryCode)
        {
            IResponseData<bool?> resp = null;
            try
            {
                // Validation sends the same country code and number, plus the entered code and the
                // ISO country code, as one anonymous JSON object.
                resp = await PostAsync<bool?>(HttpMethods.ValidateVerificationCode, null,
                    new JsonContent(new {countryCode, phoneNumber, code, isoCountryCode}));
            }
            catch (System.Exception e)
            {
                // ignored
            }

            return resp;
        }
    }
}
