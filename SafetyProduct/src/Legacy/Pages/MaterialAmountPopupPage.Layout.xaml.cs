/*
 * Builds the material-amount page in code. Entries are bound two-way to view-model properties and
 * get translated placeholders, and buttons are bound to commands. Only the material-name entry
 * gets a text keyboard; the other four get a numeric one. Each of these five entries also triggers
 * InternalValueChanged. That method waits 100 ms, then recomputes the validity flags on _context,
 * refreshes command availability and, when the dimensions are valid, recalculates gallons.
 */
using System;
using System.Threading.Tasks;
using Prism.Mvvm;
using SafetyProduct.Localization;
using SafetyProduct.Data.WebServices.Response_Objects;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Legacy.Pages
{
    public partial class MaterialAmountPopupPage : ContentPage
    {
        private Entry materialNameEntry, firstEntry, secondEntry, firdEntry, releasedEntry;

        private void InitializeComponent()
        {
            SetValue(ViewModelLocator.AutowireViewModelProperty, (bool?)true);
            Entry NewEntry(string path, string placeholderKey, EventHandler<TextChangedEventArgs> changed)
            {
                var entry = new Entry { Keyboard = path == "MaterialName" ? Keyboard.Text : Keyboard.Numeric };
                entry.SetBinding(Entry.TextProperty, path, BindingMode.TwoWay);
                entry.SetBinding(Entry.PlaceholderProperty, Translate(placeholderKey));
                entry.TextChanged += changed;
                entry.TextChanged += InternalValueChanged;
                return entry;
            }
            Button NewButton(string command, string textKey)
            {
                var button = new Button();
                button.SetBinding(Button.CommandProperty, command);
                button.SetBinding(Button.TextProperty, Translate(textKey));
                return button;
            }
            materialNameEntry = NewEntry("MaterialName", "EnterWhatWasReleased", materialNameEntry_TextChanged);
            firstEntry = NewEntry("HazMatLength", "Length", firstEntry_TextChanged);
            secondEntry = NewEntry("HazMatWidth", "Width", secondEntry_TextChanged);
            firdEntry = NewEntry("HazMatDepth", "Depth", thirdEntry_TextChanged);
            releasedEntry = NewEntry("HazMatAmountReleased", "AmountReleased", MatAmountReleased_TextChanged);
            Picker NewUnitPicker(string selected)
            {
                var picker = new Picker { ItemDisplayBinding = new Binding("Name") };
                picker.SetBinding(Picker.ItemsSourceProperty, "UnitsCollection");
                picker.SetBinding(Picker.SelectedItemProperty, selected, BindingMode.TwoWay);
                picker.SetBinding(Picker.TitleProperty, Translate("PickUnit"));
                return picker;
            }
            var waterAmount = new Entry { Keyboard = Keyboard.Numeric };
            waterAmount.SetBinding(Entry.TextProperty, "HowMuchMaterialEntered", BindingMode.TwoWay);
            waterAmount.SetBinding(Entry.PlaceholderProperty, Translate("HowMuchMaterial"));
            var water = new Entry();
            water.SetBinding(Entry.TextProperty, "WhatWaterReleasedTo", BindingMode.TwoWay);
            water.SetBinding(Entry.PlaceholderProperty, Translate("WhatWaterReleased"));
            var where = new Label();
            where.SetBinding(Label.TextProperty, Translate("WhereTheMaterialReleased"));
            Content = new ScrollView
            {
                Content = new StackLayout
                {
                    Padding = new Thickness(16),
                    Children = { materialNameEntry, NewButton("TapOnEstimateCommand", "Dimensions"), firstEntry, secondEntry, firdEntry, NewButton("TapOnProvideCommand", "AmountReleased"), releasedEntry, NewUnitPicker("SelectedUnit"),
                        where, NewButton("IsLandCheckedCommand", "Land"), NewButton("IsAirCheckedCommand", "Air"), NewButton("IsWaterCheckedCommand", "Water"), waterAmount, NewUnitPicker("SelectedUnitWater"), water,
                        NewButton("SaveCommand", "Save"), NewButton("CancelCommand", "Cancel") }
                }
            };
        }

        private static BindingBase Translate(string key) => ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = key }).ProvideValue(null);

        private async void InternalValueChanged(object sender = null, EventArgs e = null)
        {
            await Task.Delay(100);

            // Red text on an entry counts as invalid input. Length, width and depth must all be
            // non-blank and not red. The estimate path also needs a material name, and the
            // provided path needs a valid released amount plus a name.
            _context.IsValideEstimatedDigitValues = !string.IsNullOrWhiteSpace(firstEntry.Text) && firstEntry.TextColor != Color.Red && !string.IsNullOrWhiteSpace(secondEntry.Text) && secondEntry.TextColor != Color.Red && !string.IsNullOrWhiteSpace(firdEntry.Text) && firdEntry.TextColor != Color.Red;
            _context.IsValideEstimatedValues = !string.IsNullOrWhiteSpace(materialNameEntry.Text) && _context.IsValideEstimatedDigitValues;
            _context.IsValideProvidedValues = !string.IsNullOrWhiteSpace(releasedEntry.Text) && releasedEntry.TextColor != Color.Red && !string.IsNullOrWhiteSpace(materialNameEntry.Text);

            _context.RefreshCanExecutes();
            if (_context.IsValideEstimatedDigitValues)
            {
                _context.CalculateGallons();
            }
        }
    }
}
