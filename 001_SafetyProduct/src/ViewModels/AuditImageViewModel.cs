using System.Threading.Tasks;
using Prism.Navigation;
using SafetyProduct.Models.Data;
using SafetyProduct.Models.Tasks;
using SafetyProduct.Models.ViewModelData;
using SafetyProduct.Pages;
using SafetyProduct.Services.Implementation.LocalServices;
using SafetyProduct.Services.Implementation.RemoteServices;
using SafetyProduct.Services.Implementation.ServiceExtensions;
using SafetyProduct.Services.Interfaces;
using Xamarin.Forms;
using static SafetyProduct.ViewModels.CheckListFormViewModel;
using Task = System.Threading.Tasks.Task;

namespace SafetyProduct.ViewModels {
	public class AuditImageViewModel :BaseNavigationViewModel<AuditImagePage>{

	}
}
