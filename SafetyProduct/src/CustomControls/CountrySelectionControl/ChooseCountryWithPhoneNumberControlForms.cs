/*
 * Subclass of the country phone control that adds no members.
 */
namespace SafetyProduct.CustomControls.CountrySelectionControl
{
    public class ChooseCountryWithPhoneNumberControlForms : ChooseCountryWithPhoneNumberControl
    {
    }
}
