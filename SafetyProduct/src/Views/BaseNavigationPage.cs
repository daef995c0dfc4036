/*
 * A NavigationPage subclass with no members of its own.
 */
using Xamarin.Forms;

namespace SafetyProduct.Views
{
    public class BaseNavigationPage : NavigationPage
    {
    }
}
