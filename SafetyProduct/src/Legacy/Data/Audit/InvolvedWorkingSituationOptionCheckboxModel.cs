/*
 * A checkbox option whose IsChecked raises a change notification through SetProperty; the id, name
 * and other-text are plain properties without notification.
 */
using Prism.Mvvm;

namespace SafetyProduct.Legacy.Data.Audit
{
    public class InvolvedWorkingSituationOptionCheckboxModel : BindableBase
    {
        private bool _isChecked;

        public int Id { get; set; }

        public string Name { get; set; }

        public string IsOtherText { get; set; }

        public bool IsChecked
        {
            get => _isChecked;
            set => SetProperty(ref _isChecked, value);
        }
    }
}
