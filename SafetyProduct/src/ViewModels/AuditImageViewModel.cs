/*
 * Declares a view model with no members; all behavior comes from BaseNavigationViewModel typed
 * with AuditImagePage.
 */
using System.Threading.Tasks;
using Prism.Navigation;
using SafetyProduct.Models.Tasks;
using SafetyProduct.Pages;
using Xamarin.Forms;
using Task = System.Threading.Tasks.Task;

namespace SafetyProduct.ViewModels {
	public class AuditImageViewModel :BaseNavigationViewModel<AuditImagePage>{

	}
}
