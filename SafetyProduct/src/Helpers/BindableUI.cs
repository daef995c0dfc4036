/*
 * Holds one app-wide flag, UseSafeMode, as a static settable property shared by all callers.
 */
namespace SafetyProduct.Helpers
{
    public static class BindableUI
    {
        public static bool UseSafeMode { get; set; }
    }
}
