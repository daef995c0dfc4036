/*
 * Defines behaviours that can re-check an input on demand, plus an extension that runs every such
 * behaviour attached to an input.
 */
using System.Linq;
using Xamarin.Forms;

namespace SafetyProduct.Behaviors
{
    public interface IInputValidatorBehavior
    {
        void Validate(InputView input);
    }

    public static class ValidatorBehaviorExtensions
    {
        public static void ValidateWithCurrentBehaviors(this InputView input)
        {
            foreach (var validator in input.Behaviors.OfType<IInputValidatorBehavior>().ToList()) validator.Validate(input);
        }
    }
}
