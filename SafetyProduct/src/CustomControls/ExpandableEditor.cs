/*
 * Editor that resizes itself as its text changes, and hides the base Focus behind an awaitable
 * Task<bool> that is already complete.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SafetyProduct.CustomControls
{
    public class ExpandableEditor : Editor
    {
        public ExpandableEditor()
        {
            AutoSize = EditorAutoSizeOption.TextChanges;
        }

        public new Task<bool> Focus() => Task.FromResult(base.Focus());
    }
}
