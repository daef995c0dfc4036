/*
 * Backs a popup that edits how much of a hazardous material was released and where it went.
 * InitData copies the StatementMaterialViewModel placed in CurrentMaterial into editable
 * properties, turning out-of-range values into null, and picks estimate or provide mode. Setters
 * for units and dimensions refresh the Save command's CanExecute, which also reads validity flags
 * that this class never sets itself. Save validates, writes the fields back into CurrentMaterial,
 * clears the unused mode's data and sends the material on MessagingCenter as "MaterialResponse"
 * before going back; a confirmed Cancel sends a material with Id -1 under the same message.
 * CurrentMaterial must be set before InitData or Save runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Prism.Navigation;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Legacy.Data.Model;
using SafetyProduct.Models.Draft;
using SafetyProduct.Resources;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace SafetyProduct.ViewModels.PopupViewModels
{
    public class MaterialAmountPopupPageViewModel : NewBaseViewModel
    {
        #region Private variables
        private string _hazMatAmountReleasedOption;
        private bool _isLandChecked;
        private bool _isAirChecked;
        private bool _isWaterChecked;
        private ICommand _isWaterCheckedCommand;
        private ICommand _isAirCheckedCommand;
        private ICommand _isLandCheckedCommand;
        private IncidentUnitModel _selectedUnit;
        private IncidentUnitModel _selectedUnitWater;
        private int? _hazMatAmountReleasedUnitId;
        private int? _hazMatAmountReleased;
        private decimal? _hazMatLength;
        private decimal? _hazMatWidth;
        private decimal? _hazMatDepth;
        private decimal? _gallons;
        private StatementMaterialViewModel _currentMaterial;
        private string _materialName;
        /// <summary>
        /// Starts true, so estimate mode is the default until InitData or a tap chooses otherwise.
        /// </summary>
        private bool _isEstimateSelected = true;
        private bool _isValideEstimatedValues;
        private bool _isValideEstimatedDigitValues;
        private bool _isValideProvidedValues;
        private bool _isProvideSelected;
        private int? _howMuchMaterialEntered;
        private string _whatWaterReleasedTo;
        private ICommand _cancelCommand;
        private ICommand _saveCommand;
        private ICommand _tapOnEstimateCommand;
        private ICommand _tapOnProvideCommand;
        #endregion

        #region Constructor
        public MaterialAmountPopupPageViewModel(INavigationService navigationService) : base(navigationService)
        {
            // Shows the accepted range 0.10 to 9999999.99, the same bounds InitData and Validate
            // apply to length, width and depth. "F2" formats with the current culture, so the
            // decimal separator can vary.
            AlertValidationText = LocalizationStrings.MinValueIs + " " + (0.1).ToString("F2") + ", " + LocalizationStrings.MaxValueIs + " " + (9999999.99).ToString("F2");

            // This is the same shared list that InitData searches for SelectedUnit and
            // SelectedUnitWater.
            UnitsCollection = ReportData.SharedInstance.IncidentUnits;

            // Each of these three commands only flips its flag. Whether any destination is checked
            // is enforced later in Validate, not here.
            IsWaterCheckedCommand = new Command(() =>
            {
                IsWaterChecked = !IsWaterChecked;
            });
            IsAirCheckedCommand = new Command(() =>
            {
                IsAirChecked = !IsAirChecked;
            });
            IsLandCheckedCommand = new Command(() =>
            {
                IsLandChecked = !IsLandChecked;
            });

            // Starts as an empty string rather than null. Validate treats both as missing when
            // water is checked.
            WhatWaterReleasedTo = string.Empty;
        }
        #endregion

        #region Public properties
        public List<IncidentUnitModel> UnitsCollection { get; set; }
        public string HazMatAmountReleasedOption
        {
            get { return _hazMatAmountReleasedOption; }
            set { SetProperty(ref _hazMatAmountReleasedOption, value); }
        }
        public bool IsLandChecked
        {
            get { return _isLandChecked; }
            set { SetProperty(ref _isLandChecked, value); }
        }
        public bool IsAirChecked
        {
            get { return _isAirChecked; }
            set { SetProperty(ref _isAirChecked, value); }
        }
        public bool IsWaterChecked
        {
            get { return _isWaterChecked; }
            set { SetProperty(ref _isWaterChecked, value); }
        }
        public ICommand IsWaterCheckedCommand
        {
            get { return _isWaterCheckedCommand; }
            set { SetProperty(ref _isWaterCheckedCommand, value); }
        }
        public ICommand IsAirCheckedCommand
        {
            get { return _isAirCheckedCommand; }
            set { SetProperty(ref _isAirCheckedCommand, value); }
        }
        public ICommand IsLandCheckedCommand
        {
            get { return _isLandCheckedCommand; }
            set { SetProperty(ref _isLandCheckedCommand, value); }
        }
        public string AlertValidationText { get; set; }
        public IncidentUnitModel SelectedUnit
        {
            get { return _selectedUnit; }
            set 
            { 
                SetProperty(ref _selectedUnit, value); 
                // The provide-mode CanExecute requires a unit, so a change here must re-evaluate
                // Save.
                RefreshCanExecutes();
            }
        }
        public IncidentUnitModel SelectedUnitWater
        {
            get { return _selectedUnitWater; }
            set 
            { 
                SetProperty(ref _selectedUnitWater, value); 
                RefreshCanExecutes();
            }
        }
        public int? HazMatAmountReleasedUnitId
        {
            get { return _hazMatAmountReleasedUnitId; }
            set { SetProperty(ref _hazMatAmountReleasedUnitId, value); }
        }
        public int? HazMatAmountReleased
        {
            get { return _hazMatAmountReleased; }
            set 
            { 
                SetProperty(ref _hazMatAmountReleased, value); 
                RefreshCanExecutes();
            }
        }
        public decimal? HazMatLength
        {
            get { return _hazMatLength; }
            set 
            { 
                SetProperty(ref _hazMatLength, value); 
                RefreshCanExecutes();
            }
        }
        public decimal? HazMatWidth
        {
            get { return _hazMatWidth; }
            set 
            { 
                SetProperty(ref _hazMatWidth, value); 
                RefreshCanExecutes();
            }
        }
        public decimal? HazMatDepth
        {
            get { return _hazMatDepth; }
            set 
            { 
                SetProperty(ref _hazMatDepth, value); 
                RefreshCanExecutes();
            }
        }
        public decimal? Gallons
        {
            get { return _gallons; }
            set { SetProperty(ref _gallons, value); }
        }
        public StatementMaterialViewModel CurrentMaterial
        {
            get { return _currentMaterial; }
            set { SetProperty(ref _currentMaterial, value); }
        }
        public string MaterialName
        {
            get { return _materialName; }
            set { SetProperty(ref _materialName, value); }
        }
        public bool IsEstimateSelected
        {
            get { return _isEstimateSelected; }
            set { SetProperty(ref _isEstimateSelected, value); }
        }
        public bool IsValideEstimatedValues
        {
            get { return _isValideEstimatedValues; }
            set { SetProperty(ref _isValideEstimatedValues, value); }
        }
        public bool IsValideEstimatedDigitValues
        {
            get { return _isValideEstimatedDigitValues; }
            set { SetProperty(ref _isValideEstimatedDigitValues, value); }
        }
        public bool IsValideProvidedValues
        {
            get { return _isValideProvidedValues; }
            set { SetProperty(ref _isValideProvidedValues, value); }
        }
        public bool IsProvideSelected
        {
            get { return _isProvideSelected; }
            set { SetProperty(ref _isProvideSelected, value); }
        }
        public int? HowMuchMaterialEntered
        {
            get { return _howMuchMaterialEntered; }
            set { SetProperty(ref _howMuchMaterialEntered, value); }
        }
        public string WhatWaterReleasedTo
        {
            get { return _whatWaterReleasedTo; }
            set { SetProperty(ref _whatWaterReleasedTo, value); }
        }
        public ICommand CancelCommand => _cancelCommand ?? (_cancelCommand = new AsyncCommand(CancelCommandAsync));
        /// <summary>
        /// Save is built with IsValidEnteredValues as its CanExecute. RefreshCanExecutes casts this
        /// property to Xamarin.Forms Command, so it must stay that type.
        /// </summary>
        public ICommand SaveCommand => _saveCommand ?? (_saveCommand = new Command(async () => await SaveCommandCommandAsync(), IsValidEnteredValues));
        public ICommand TapOnEstimateCommand => _tapOnEstimateCommand ?? (_tapOnEstimateCommand = new Command(OnEstimateCommand));
        public ICommand TapOnProvideCommand => _tapOnProvideCommand ?? (_tapOnProvideCommand = new Command(OnProvideCommand));
        #endregion

        #region Public methods
        /// <summary>
        /// Multiplies width×12 by length×12 by depth, then divides by 231, the number of cubic
        /// inches in a US gallon. For example, width 1, length 1 and depth 1 give 144/231 ≈ 0.623.
        /// Missing values count as 0. When IsValideEstimatedDigitValues is false, Gallons becomes
        /// null.
        /// </summary>
        public void CalculateGallons()
        {
            if (IsValideEstimatedDigitValues)
            {
                Gallons = HazMatWidth.GetValueOrDefault() * 12 * HazMatLength.GetValueOrDefault() * 12 * HazMatDepth.GetValueOrDefault() / 231;
            }
            else
            {
                Gallons = default(decimal?);
            }
        }

        /// <summary>
        /// CurrentMaterial must be non-null. Stored values outside the ranges Validate accepts load
        /// as null, so the form shows them as empty instead of invalid.
        /// </summary>
        public void InitData()
        {
            MaterialName = CurrentMaterial.HazMatText;
            // An amount below 1 counts as not entered, so 0 or -3 loads as null while 1 is kept.
            HazMatAmountReleased = CurrentMaterial.HazMatAmountReleased is null || CurrentMaterial.HazMatAmountReleased < 1
               ? null
               : CurrentMaterial.HazMatAmountReleased;

            // The bounds are inclusive. A stored width of 0.05 loads as null, and 0.1 or
            // 9999999.99 are kept.
            HazMatWidth = CurrentMaterial.HazMatWidth is null || 0.1m > CurrentMaterial.HazMatWidth || CurrentMaterial.HazMatWidth > 9999999.99m
               ? null
               : CurrentMaterial.HazMatWidth;

            HazMatDepth = CurrentMaterial.HazMatDepth is null || 0.1m > CurrentMaterial.HazMatDepth || CurrentMaterial.HazMatDepth > 9999999.99m
               ? null
               : CurrentMaterial.HazMatDepth;

            HazMatLength = CurrentMaterial.HazMatLength is null || 0.1m > CurrentMaterial.HazMatLength || CurrentMaterial.HazMatLength > 9999999.99m
               ? null
               : CurrentMaterial.HazMatLength;

            // Yields null when no unit's ID matches the stored unit id. Setting it also refreshes
            // Save.
            SelectedUnit = ReportData.SharedInstance.IncidentUnits.FirstOrDefault(unit => unit.ID == CurrentMaterial.HazMatAmountReleasedUnitId);

            HazMatAmountReleasedOption = CurrentMaterial.HazMatAmountReleasedOption;
            // Provide mode is chosen only when the flag is true. A null or false flag falls back
            // to estimate mode and computes gallons.
            if (CurrentMaterial.HazMatAmountReleasedProvide.HasValue && CurrentMaterial.HazMatAmountReleasedProvide.Value)
            {
                OnProvideCommand();
            }
            else
            {
                OnEstimateCommand();
                CalculateGallons();
            }

            IsLandChecked = CurrentMaterial.IsHazMatEnterLand.GetValueOrDefault();
            IsAirChecked = CurrentMaterial.IsHazMatEnterAir.GetValueOrDefault();
            IsWaterChecked = CurrentMaterial.IsHazMatEnterWater.GetValueOrDefault();

            // Water amount, body and unit are loaded only when the water flag was stored as true.
            if (IsWaterChecked)
            {
                HowMuchMaterialEntered = CurrentMaterial.HazMatAmountEnterWater;
                WhatWaterReleasedTo = CurrentMaterial.HazMatWater;
                SelectedUnitWater = ReportData.SharedInstance.IncidentUnits.FirstOrDefault(unit => unit.ID == CurrentMaterial.HazMatAmountEnterWaterUnitId);
            }

            // Re-evaluates Save once more after the mode and every field have been loaded.
            RefreshCanExecutes();
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Runs only when CanExecute allowed the tap. Validate is still called, because the
        /// CanExecute flags cover only part of its checks.
        /// </summary>
        private async Task SaveCommandCommandAsync()
        {
            var errorMessage = Validate();
            // Only the first failing rule's message is shown, and nothing is written to
            // CurrentMaterial.
            if (!string.IsNullOrWhiteSpace(errorMessage))
            {
                await UserDialogs.Instance.AlertAsync(errorMessage, LocalizationStrings.Error, LocalizationStrings.OK);
                return;
            }

            CurrentMaterial.HazMatText = MaterialName;
            // In estimate mode only the dimensions are stored, and the provide-mode amount and
            // unit on CurrentMaterial are nulled.
            if (IsEstimateSelected)
            {
                CurrentMaterial.HazMatWidth = HazMatWidth;
                CurrentMaterial.HazMatDepth = HazMatDepth;
                CurrentMaterial.HazMatLength = HazMatLength;
                CurrentMaterial.HazMatAmountReleasedOption = StatementProperties.HazMatAmountReleasedEstimate;
                ClearProvideData();
            }
            else if (SelectedUnit != null)
            {
                CurrentMaterial.HazMatAmountReleasedUnitId = (int)SelectedUnit.ID;
                CurrentMaterial.HazMatAmountReleasedUnit = SelectedUnit.Name;
                CurrentMaterial.HazMatAmountReleased = HazMatAmountReleased;
                CurrentMaterial.HazMatAmountReleasedOption = StatementProperties.HazMatAmountReleasedProvide;
                // Clears the dimensions on CurrentMaterial and also resets this view model's
                // Gallons.
                ClearEstimateData();
            }

            // Both flags are written. OnEstimateCommand and OnProvideCommand keep them opposite.
            CurrentMaterial.HazMatAmountReleasedEstimate = IsEstimateSelected;
            CurrentMaterial.HazMatAmountReleasedProvide = IsProvideSelected;
            CurrentMaterial.IsHazMatEnterLand = IsLandChecked;
            CurrentMaterial.IsHazMatEnterAir = IsAirChecked;
            CurrentMaterial.IsHazMatEnterWater = IsWaterChecked;

            // When water is unchecked, the water fields on CurrentMaterial are left as they were.
            if (IsWaterChecked)
            {
                CurrentMaterial.HazMatAmountEnterWater = HowMuchMaterialEntered;
                // The cast relies on Validate having rejected a null SelectedUnitWater whenever
                // water is checked.
                CurrentMaterial.HazMatAmountEnterWaterUnitId = (int)SelectedUnitWater.ID;
                CurrentMaterial.HazMatWater = WhatWaterReleasedTo;
            }

            // The edited CurrentMaterial object itself is the message sender, so subscribers
            // receive that same instance.
            MessagingCenter.Send(CurrentMaterial, "MaterialResponse");
            await NavigationService.GoBackAsync();
        }

        /// <summary>
        /// Returns the first failing rule's message, or null when all pass. The order is: name,
        /// then dimensions (estimate) or amount and unit (provide), then at least one destination,
        /// then water amount and unit, then water body.
        /// </summary>
        private string Validate()
        {
            if (string.IsNullOrWhiteSpace(MaterialName))
            {
                return LocalizationStrings.EnterWhatWasReleased;
            }

            if (IsEstimateSelected)
            {
                // `?.ToString()` turns a null value into null, which IsNullOrWhiteSpace catches.
                // The range comparisons alone would miss it, because comparing null to a decimal
                // is false.
                if (string.IsNullOrWhiteSpace(HazMatLength?.ToString()) ||
                    string.IsNullOrWhiteSpace(HazMatWidth?.ToString()) ||
                    string.IsNullOrWhiteSpace(HazMatDepth?.ToString()) ||
                    HazMatLength < 0.1m || HazMatLength > 9999999.99m ||
                    HazMatWidth < 0.1m || HazMatWidth > 9999999.99m ||
                    HazMatDepth < 0.1m || HazMatDepth > 9999999.99m)
                {
                    return LocalizationStrings.EnterLengthWidthDepth;
                }
            }
            else if (!(HazMatAmountReleased > 0) || SelectedUnit is null)
            {
                return LocalizationStrings.AmountOrUnitInvalid;
            }

            if (!IsLandChecked && !IsAirChecked && !IsWaterChecked)
            {
                return LocalizationStrings.Add + ": " + LocalizationStrings.WhereTheMaterialReleased;
            }

            // The water amount must be at least 1, and null fails the same way.
            if (IsWaterChecked && (!(HowMuchMaterialEntered >= 1) || SelectedUnitWater is null))
            {
                return LocalizationStrings.Add + ": " + LocalizationStrings.HowMuchMaterial + " " + LocalizationStrings.PickUnit;
            }

            if (IsWaterChecked && string.IsNullOrWhiteSpace(WhatWaterReleasedTo))
            {
                return LocalizationStrings.Add + ": " + LocalizationStrings.WhatWaterReleased;
            }

            return null;
        }

        private async Task CancelCommandAsync()
        {
            // Nothing is sent and the popup stays open unless the user confirms.
            if (await DialogService.ConfirmAsync(LocalizationStrings.CancelLostQuestion, LocalizationStrings.Info, LocalizationStrings.OK, LocalizationStrings.Cancel))
            {
                // The Id of -1 tells "MaterialResponse" subscribers that the edit was cancelled,
                // not saved.
                MessagingCenter.Send(new StatementMaterialViewModel { Id = -1 }, "MaterialResponse");
                await NavigationService.GoBackAsync();
            }
        }

        /// <summary>
        /// The two modes are mutually exclusive: each handler sets both flags, then re-evaluates
        /// Save, whose rule depends on the mode.
        /// </summary>
        private void OnEstimateCommand()
        {
            IsEstimateSelected = true;
            IsProvideSelected = false;
            RefreshCanExecutes();
        }
        private void OnProvideCommand()
        {
            IsProvideSelected = true;
            IsEstimateSelected = false;
            RefreshCanExecutes();
        }

        /// <summary>
        /// Used when saving in provide mode so that stale estimate dimensions do not remain on the
        /// material.
        /// </summary>
        private void ClearEstimateData()
        {
            CurrentMaterial.HazMatWidth = null;
            CurrentMaterial.HazMatDepth = null;
            CurrentMaterial.HazMatLength = null;
            Gallons = null;
        }

        /// <summary>
        /// Used when saving in estimate mode so that a stale amount and unit do not remain on the
        /// material.
        /// </summary>
        private void ClearProvideData()
        {
            CurrentMaterial.HazMatAmountReleasedUnitId = null;
            CurrentMaterial.HazMatAmountReleasedUnit = null;
            CurrentMaterial.HazMatAmountReleased = null;
        }

        /// <summary>
        /// Public so callers that change IsValideEstimatedValues or IsValideProvidedValues, which
        /// do not refresh Save themselves, can re-evaluate the button.
        /// </summary>
        public void RefreshCanExecutes()
        {
            ((Command)SaveCommand).ChangeCanExecute();
        }

        /// <summary>
        /// Estimate mode depends only on IsValideEstimatedValues. Provide mode also needs a
        /// selected unit.
        /// </summary>
        private bool IsValidEnteredValues()
        {
            if (IsEstimateSelected)
            {
                return IsValideEstimatedValues;
            }
            else
            {
                return SelectedUnit != null && IsValideProvidedValues;
            }
        }
        #endregion
    }
}
