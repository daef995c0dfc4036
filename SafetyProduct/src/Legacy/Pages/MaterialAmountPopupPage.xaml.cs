/*
 * Code-behind for a popup page where the user enters a material's name, three currency-style
 * dimensions (length, width, depth) and a whole-number released amount. The constructor builds the
 * XAML, passes the optional material to the view model and starts its data, then attaches range
 * validators to the numeric entries. Every text change on any entry calls ValidateAll, which
 * re-checks all five entries after a short delay. Clearing a dimension entry also resets the
 * matching view-model value to zero.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SafetyProduct.Behaviors;
using SafetyProduct.ViewModels.PopupViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Legacy.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MaterialAmountPopupPage : ContentPage
    {
        /// <summary>
        /// Lowest value the released-amount entry accepts.
        /// </summary>
        public const int INT_MIN_VALUE = 1;
        /// <summary>
        /// Equals int.MaxValue.
        /// </summary>
        public const int INT_MAX_VALUE = 2147483647;

        /// <summary>
        /// These fields are set only when InitValidators creates the behavior; if the markup
        /// already attached one, the field stays null.
        /// </summary>
        private CurrencyValidatorBehavior _firstBehaviour;
        private CurrencyValidatorBehavior _secondBehaviour;
        private CurrencyValidatorBehavior _thirdBehaviour;
        private IntegerValidatorBehavior _integerBehaviour;
        private MaterialAmountPopupPageViewModel _context;

        /// <summary>
        /// The material is optional and defaults to null.
        /// </summary>
        public MaterialAmountPopupPage(Models.Draft.StatementMaterialViewModel currentMaterial = null)
        {
            // Must run first: it creates the named entries and the binding context used below.
            InitializeComponent();

            // The as-cast gives null when the binding context is another type; then no material is
            // assigned and InitData is skipped.
            _context = BindingContext as MaterialAmountPopupPageViewModel;

            if (_context is object)
            {
                _context.CurrentMaterial = currentMaterial;
                _context.InitData();
            }

            // Runs after InitializeComponent, because the entries exist only from then on.
            InitValidators();
        }

        #region Events

        private void InitValidators()
        {
            // A validator is added only when none of that type is attached, so building the page
            // never stacks two on one entry.
            if (firstEntry.Behaviors.FirstOrDefault(b => b is CurrencyValidatorBehavior) is null)
            {
                // The bounds are strings from double.ToString(), which follows the current
                // culture, so 0.1 may become "0,1".
                _firstBehaviour = new CurrencyValidatorBehavior()
                {
                    MinValue = 0.1.ToString(),
                    MaxValue = 9999999.99.ToString(),
                };
                firstEntry.Behaviors.Add(_firstBehaviour);
            }

            if (secondEntry.Behaviors.FirstOrDefault(b => b is CurrencyValidatorBehavior) is null)
            {
                _secondBehaviour = new CurrencyValidatorBehavior()
                {
                    MinValue = 0.1.ToString(),
                    MaxValue = 9999999.99.ToString(),
                };
                secondEntry.Behaviors.Add(_secondBehaviour);
            }

            if (firdEntry.Behaviors.FirstOrDefault(b => b is CurrencyValidatorBehavior) is null)
            {
                _thirdBehaviour = new CurrencyValidatorBehavior()
                {
                    MinValue = 0.1.ToString(),
                    MaxValue = 9999999.99.ToString(),
                };
                firdEntry.Behaviors.Add(_thirdBehaviour);
            }

            // Released amount must be a non-negative whole number of at least 1; no upper bound is
            // set here.
            if (releasedEntry.Behaviors.FirstOrDefault(b => b is IntegerValidatorBehavior) is null)
            {
                _integerBehaviour = new IntegerValidatorBehavior()
                {
                    IsCanBeNegative = false,
                    MinValue = INT_MIN_VALUE,
                };
                releasedEntry.Behaviors.Add(_integerBehaviour);
            }
        }

        private void MatAmountReleased_TextChanged(object sender, TextChangedEventArgs e)
        {
            ValidateAll();
        }

        private void firstEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is InputView entry)
            {
                // Blank or whitespace-only text sets the length to 0 rather than keeping the last
                // value.
                if (string.IsNullOrEmpty(entry.Text) || string.IsNullOrWhiteSpace(entry.Text))
                {
                    _context.HazMatLength = 0;
                }
            }

            ValidateAll();
        }

        private void secondEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is InputView entry)
            {
                if (string.IsNullOrEmpty(entry.Text) || string.IsNullOrWhiteSpace(entry.Text))
                {
                    _context.HazMatWidth = 0;
                }
            }

            ValidateAll();
        }

        private void thirdEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is InputView entry)
            {
                if (string.IsNullOrEmpty(entry.Text) || string.IsNullOrWhiteSpace(entry.Text))
                {
                    _context.HazMatDepth = 0;
                }
            }

            ValidateAll();
        }

        /// <summary>
        /// An async void method: callers return at once and never await it, so each keystroke
        /// starts its own pass.
        /// </summary>
        async private void ValidateAll()
        {
            // Validation runs 100 ms after the change, not inside the TextChanged handler.
            await Task.Delay(100);

            try
            {
                // All five entries are checked on every call, not only the one that changed.
                materialNameEntry.ValidateWithCurrentBehaviors();
                firstEntry.ValidateWithCurrentBehaviors();
                secondEntry.ValidateWithCurrentBehaviors();
                firdEntry.ValidateWithCurrentBehaviors();
                releasedEntry.ValidateWithCurrentBehaviors();
            }
            catch (Exception ex)
            {
                // Exceptions are logged here because an exception thrown from an async void method
                // cannot be caught by its caller.
                System.Diagnostics.Debug.WriteLine(ex);
            }
        }

        private void materialNameEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            ValidateAll();
        }
        #endregion
    }
}
