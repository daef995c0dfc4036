/*
 * Declares opening the forgot-password page, the privacy policy, and the terms and conditions.
 */
using System.Threading.Tasks;

namespace SafetyProduct.Contracts.Services
{
    public interface IRedirectService
    {
        Task OpenForgotPasswordPageAsync();
        Task OpenPrivacyPolicyAsync();
        Task OpenTermsAndConditionsAsync();
    }
}
