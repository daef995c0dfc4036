using Xamarin.Forms;

namespace SafetyProduct.Pages
{
    public static class ListViewExtensions
    {
        // iOS's table keeps row heights after a nested collection changes; re-measuring every cell is what the refresh does
        public static void ForceNativeTableUpdate(this ListView listView)
        {
            // Visits every templated cell, so the cost grows with the length of the list.
            foreach (var cell in listView.TemplatedItems) cell.ForceUpdateSize();
        }
    }
}
