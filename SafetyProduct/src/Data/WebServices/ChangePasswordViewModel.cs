/*
 * Settable holder for the current password, the new password and its repeat.
 */
namespace SafetyProduct.Data.WebServices
{
    public class ChangePasswordViewModel
    {
        public string CurrentPassword { get; set; }
        public string NewPassword { get; set; }
        public string VerifyNewPassword { get; set; }
    }
}
