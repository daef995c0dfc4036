/*
 * Picks a Xamarin.Forms template for each list item: items whose FacilityId is -1 get
 * HeaderTemplate, and all others get BodyTemplate.
 */
using SafetyProduct.Models.UserSettings;

using Xamarin.Forms;

namespace SafetyProduct.Views.UserSettings
{
    public class NotificationsDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate HeaderTemplate { get; set; }
        public DataTemplate BodyTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // The cast throws for any item that is not a UserAlertFacilitySettingViewModel.
            if ((((UserAlertFacilitySettingViewModel)item).FacilityId) != -1)
            {
                return BodyTemplate;
            }

            return HeaderTemplate;
        }
    }
}
