/*
 * Converts between the on-screen employee-pick rows and the back-end employee list records, in
 * both directions. Going out, each row's selected employee id string becomes an integer UserId.
 * Coming back, each UserId is turned back into a string and looked up in the shared ReportData
 * employee list to rebuild a row.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Legacy.ViewModels;
using SafetyProduct.Resources;
using Xamarin.Forms;

namespace SafetyProduct.Legacy.Adapters
{
    public static class EmloyeeListAdapter
    {

        public static List<AuditFormInstanceEmployeeListsModel> EmployeeListVMToBackModel(ObservableCollection<MultyEmployeeListViewModel> listViewModels)
        {
            var result = new List<AuditFormInstanceEmployeeListsModel>();

            if (listViewModels != null)
            {
                foreach (var viewModel in listViewModels)
                {
                    // A missing selection or a non-numeric id leaves employeeId at 0, so such rows
                    // are still sent, with UserId 0.
                    int.TryParse(viewModel.SelectedEmployee?.EmployeeId, out var employeeId);

                    var model = new AuditFormInstanceEmployeeListsModel()
                    {
                        UserId = employeeId,
                        Id = viewModel.MainQuestionId
                    };

                    result.Add(model);
                }
            }

            return result;
        }

        public static List<MultyEmployeeListViewModel> BackModelToEmployeeListVM(INavigation navigation, MultyEmployeeViewModel parentVM, List<AuditFormInstanceEmployeeListsModel> employeeFromBackEndList)
        {
            List<MultyEmployeeListViewModel> result = new List<MultyEmployeeListViewModel>();

            foreach (var item in employeeFromBackEndList)
            {
                // The match compares strings, so UserId 42 finds EmployeeId "42" but not "042".
                // With no match, SelectedEmployee stays null and the label falls back to the
                // select-employee prompt.
                var localEmployee = ReportData.SharedInstance.EmployeeList.FirstOrDefault(t => t.EmployeeId == item.UserId.ToString());

                MultyEmployeeListViewModel en = new MultyEmployeeListViewModel(navigation, parentVM, false)
                {
                    SelectedEmployee = localEmployee,
                    SelectedEmployeeFullName = localEmployee?.FullName ?? LocalizationStrings.SelectEmployee,
                    MainQuestionId = item.Id
                };
                result.Add(en);
            }

            return result;
        }
    }
}
