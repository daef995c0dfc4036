/*
 * Declares a single call that dismisses the on-screen keyboard.
 */
namespace SafetyProduct.Contracts.Dependencies
{
    public interface IKeyboardService
    {
        void DismissKeyboard();
    }
}
