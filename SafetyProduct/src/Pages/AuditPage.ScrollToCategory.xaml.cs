using System.Linq;
using MvvmHelpers;
using SafetyProduct.Converters;
using SafetyProduct.CustomControls;
using SafetyProduct.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;
using SafetyProduct.Legacy.Data.Audit;
#if FOREIGN_PROGRAM
using SafetyProduct.Legacy.DeviceInterfaces;
#endif
using Xamarin.CommunityToolkit.Extensions;

namespace SafetyProduct.Pages
{
    public partial class AuditPage
    {
        void ScrollToCategory(int rows, bool animated)
        {
            try
            {
                var item = AuditQuestionListView.ItemsSource.Cast<Grouping<AuditSelectCategoryViewModel, AuditQuestionViewModel>>().ToList()[rows].Items.FirstOrDefault();

                if (item?.Question?.SubCategoryType != EAuditSubCategoryType.Procedure)
                {
                    AuditQuestionListView.ScrollTo(item, ScrollToPosition.Start, animated);
                }
            }
            catch
            {
            }
        }
    }
}
