/*
 * Trigger action that sets a StackLayout's visibility to SetterValue, or toggles it when
 * SetterValue is null.
 */
using Xamarin.Forms;


namespace SafetyProduct.Helpers.UI.TriggerActions
{
	public class SwitchStackLayoutVisibilityTriggerAction : TriggerAction<StackLayout>
    {
		public bool? SetterValue { get; set; }

		protected override void Invoke(StackLayout sender)
		{
			if (SetterValue.HasValue)
			{
				sender.IsVisible = (bool)SetterValue;
			}
			else
			{
				sender.IsVisible = !sender.IsVisible;
			}
		}
	}
}
