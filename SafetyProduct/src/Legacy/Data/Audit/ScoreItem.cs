/*
 * A selectable score option. Only IsSelected raises a change notification, so changes to the
 * label, value, threshold flag or command after binding are not announced.
 */
using System.Windows.Input;
using Prism.Mvvm;

namespace SafetyProduct.Legacy.Data.Audit
{
    public class ScoreItem : BindableBase
    {
        private bool _isSelected;

        public int Id { get; set; }

        public string ScoreLabel { get; set; }

        public int? ScoreValue { get; set; }

        public bool IsEquealToThresholdScore { get; set; }

        public ICommand ScoreSelectedCommand { get; set; }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
    }
}
