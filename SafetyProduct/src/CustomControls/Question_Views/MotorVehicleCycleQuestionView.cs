/*
 * Shows a two-option radio choice above a list of the motor vehicles already stored in
 * ReportData.SharedInstance.CurrentStatementData.VehicleDataList, and lets the user edit or delete
 * each listed vehicle. The list is shown through an ObservableCollection that copies the shared
 * list, and every change to that collection resizes the ListView. OnAppearing checks the stored
 * vehicles for required answers, and the first incomplete one makes any later radio choice show a
 * warning instead of enabling Next. OnDisappearing commits the choice: index 0 creates and appends
 * a blank vehicle, and index 1 removes the one this view created.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using SafetyProduct.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace SafetyProduct.CustomControls.Question_Views
{
    public class MotorVehicleCycleQuestionView : QuestionView
    {

        /// <summary>
        /// Row height used only for sizing the list; SetCollectionHeight reserves one row more than
        /// the item count.
        /// </summary>
        private const int ROW_HEIGHT = 55;

        /// <summary>
        /// Index 0 sets ShouldAddNewMotorVehicle to true and index 1 sets it to false, both when an
        /// option is picked and again in OnDisappearing.
        /// </summary>
        private RadioSelection _radioSelection;

        /// <summary>
        /// Holds a copy of the shared vehicle list, so a removal has to be applied to both lists,
        /// as RemoveVehicleAsync does.
        /// </summary>
        private ObservableCollection<Legacy.Data.Audit.MotorVehicleStatementDataModel> _vehicleCollection;
        
        /// <summary>
        /// Created at most once per view by InitNewMotorVehicle and kept so that a later choice of
        /// index 1 can take it back out of VehicleDataList.
        /// </summary>
        private Legacy.Data.Audit.MotorVehicleStatementDataModel _newVehicleData;

        private Legacy.Data.Audit.QuestionObject _question;

        private ListView _mvList ;

        /// <summary>
        /// Written by the completeness scan in OnAppearing; while it is false, picking a radio
        /// option repeats the warning for _validatedCarName instead of calling Validate.
        /// </summary>
        private bool _isValidMV = true;

        private string _validatedCarName = string.Empty;



        public MotorVehicleCycleQuestionView (Legacy.Data.Audit.QuestionObject question) : base(question)
        {
            _question = question;

            CreateUI();
        }


        private void CreateUI()
        {
            // Empties the base content layout so it holds only the selector and the list added
            // below.
            contentLayout.Children.Clear();

            _radioSelection = new RadioSelection(_question.AvailableAnswers, StackOrientation.Vertical)
            {
                Padding= new Thickness(16, 20, 16, 20),
            };
            _radioSelection.ItemSelected += RadioSelectionOnItemSelected;

            // The constructor copies the current items, so vehicles added to VehicleDataList later
            // do not show up in this collection.
            _vehicleCollection =
                new ObservableCollection<Legacy.Data.Audit.MotorVehicleStatementDataModel>(Legacy.Data.Audit.ReportData
                    .SharedInstance.CurrentStatementData.VehicleDataList);

            // The commands capture the vehicle object and read its OrderNumber only when they run,
            // so after renumbering they still target the same vehicle.
            _vehicleCollection.ForEach(mv => mv.DeleteCommand = new Command(async () => await RemoveVehicleAsync(mv.OrderNumber)));
            _vehicleCollection.ForEach(mv => mv.EditCommand = new Command(async () => await EditMVAsync(mv.OrderNumber)));

            // Removing the handler before adding it keeps at most one subscription of
            // MvCollectionChanged on this collection.
            _vehicleCollection.CollectionChanged -= MvCollectionChanged;
            _vehicleCollection.CollectionChanged += MvCollectionChanged;

            _mvList = new ListView()
            {
                ItemsSource = _vehicleCollection,
                RowHeight = 50,
                ItemTemplate = new DataTemplate(typeof(Legacy.Cells.VehicleCell)),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HasUnevenRows = true,
                SelectionMode = ListViewSelectionMode.None,
                SeparatorVisibility = SeparatorVisibility.None
            };

            contentLayout.Children.Add(_radioSelection);
            contentLayout.Children.Add(_mvList);

            // Sizes the list for the vehicles present at creation; later removals resize it
            // through MvCollectionChanged.
            SetCollectionHeight();
        }

        private void MvCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SetCollectionHeight();
        }


        private void SetCollectionHeight()
        {
            // For example, 3 vehicles give 3 * 55 + 55 = 220, and an empty list still gets 55.
            _mvList.HeightRequest = (_vehicleCollection.Count * ROW_HEIGHT)+ROW_HEIGHT;
        }


        
        /// <summary>
        /// A delete needs a non-negative order number and more than one stored vehicle, so at least
        /// one vehicle always remains. After the user confirms, the vehicle is removed from the
        /// shared list and from the displayed copy, and the remaining vehicles are renumbered to
        /// match their list positions. With exactly one vehicle an alert is shown; any other case
        /// does nothing.
        /// </summary>
        private async Task RemoveVehicleAsync(int mvOrder)
        {
            if (mvOrder > -1 && Legacy.Data.Audit.ReportData.SharedInstance.CurrentStatementData.VehicleDataList.Count > 1)
            {
                if (await UserDialogs.Instance.ConfirmAsync(LocalizationStrings.DeleteMVQuestion, LocalizationStrings.Delete,
                    LocalizationStrings.Delete, LocalizationStrings.Cancel))
                {
                    var vehicleList = Legacy.Data.Audit.ReportData.SharedInstance.CurrentStatementData.VehicleDataList;
                    var vehicle = vehicleList.FirstOrDefault(v => v.OrderNumber == mvOrder);
                    vehicleList.Remove(vehicle);
                    this._vehicleCollection.Remove(vehicle);
                    // Renumbering keeps OrderNumber equal to the list index. For example, deleting
                    // order 1 from orders 0, 1, 2 leaves orders 0 and 1. InitNewMotorVehicle
                    // relies on this when it uses the count as the next number.
                    for (var i = 0; i < vehicleList.Count; i++)
                    {
                        vehicleList[i].OrderNumber = i;
                    }
                }
                   
            }
            else  if (Legacy.Data.Audit.ReportData.SharedInstance.CurrentStatementData.VehicleDataList.Count == 1)
            {
                 await UserDialogs.Instance.AlertAsync(LocalizationStrings.OneMvAlert, LocalizationStrings.Warning, LocalizationStrings.OK);
            }
            
        }


        /// <summary>
        /// Makes the vehicle with this order number the current one and jumps to the vehicle
        /// question so its answers can be edited. If no vehicle matches, CurrentVehicleData becomes
        /// null.
        /// </summary>
        private async Task EditMVAsync(int mvOrder)
        {
            Legacy.Data.Audit.ReportData.SharedInstance.CurrentStatementData.CurrentVehicleData =
                Legacy.Data.Audit.ReportData.SharedInstance.CurrentStatementData.VehicleDataList.FirstOrDefault(v =>
                    v.OrderNumber == mvOrder);
            
            
            NavPage.JumpToQuestion(Legacy.Data.Audit.QuestionID.WhatVehicleInvolved, false);       
        }


        
        
        /// <summary>
        /// Stores the add-another flag as soon as an option is picked. Next is then enabled through
        /// Validate only if the last OnAppearing scan found every vehicle complete.
        /// </summary>
        private async void RadioSelectionOnItemSelected(object sender, RadioSelectedArgs e)
        {
            switch (_radioSelection.SelectedIndex)
            {
                case 0:
                    Legacy.Data.Audit.ReportData.SharedInstance.ShouldAddNewMotorVehicle = true;
                    break;
                case 1:
                    Legacy.Data.Audit.ReportData.SharedInstance.ShouldAddNewMotorVehicle = false;
                    break;
            }

            if (_isValidMV == false)
            {
                await UserDialogs.Instance.AlertAsync(_validatedCarName, LocalizationStrings.IncopleteMVWarning, LocalizationStrings.OK);
            }
            else
            {
                Validate();
            }
        }


        /// <summary>
        /// The null check means only one blank vehicle is created per view. Its OrderNumber is the
        /// current count, for example 3 when orders 0 to 2 exist. It becomes CurrentVehicleData and
        /// is appended to the shared list unless that list already holds it.
        /// </summary>
        private void InitNewMotorVehicle()
        {
            if (_newVehicleData == null)
            {
                _newVehicleData = new Legacy.Data.Audit.MotorVehicleStatementDataModel()
                {
                    OrderNumber = Legacy.Data.Audit.ReportData.SharedInstance.CurrentStatementData.VehicleDataList.Count
                };

                Legacy.Data.Audit.ReportData.SharedInstance.CurrentStatementData.CurrentVehicleData = _newVehicleData;
                
                if (Legacy.Data.Audit.ReportData.SharedInstance.CurrentStatementData.VehicleDataList.Contains(_newVehicleData) == false)
                {
                    Legacy.Data.Audit.ReportData.SharedInstance.CurrentStatementData.VehicleDataList.Add(
                        Legacy.Data.Audit.ReportData.SharedInstance.CurrentStatementData.CurrentVehicleData);
                }
            }
        }


        public override async void OnAppearing()
        {
            base.OnAppearing();
            // Next stays disabled until Validate runs after a radio selection.
            NavPage?.SetNextButtonEnabled(false);
            
            // Scans the vehicles in order and stops at the first incomplete one. Each complete
            // vehicle resets the flag, so the final state reflects only whether an incomplete
            // vehicle was found.
            foreach (var vehicle in Legacy.Data.Audit.ReportData.SharedInstance.CurrentStatementData.VehicleDataList)
            {
                // A key that is missing leaves its variable null.
                vehicle.Answers.TryGetValue(Legacy.Data.Audit.StatementProperties.MotorVehicleStatementProperties.SelfWasDriving, out var selfDriving);
                vehicle.Answers.TryGetValue(Legacy.Data.Audit.StatementProperties.MotorVehicleStatementProperties.AnotherEmployeeWasDriving, out var employeeDriving);
                vehicle.Answers.TryGetValue(Legacy.Data.Audit.StatementProperties.MotorVehicleStatementProperties.ContractorWasDriving, out var contractorDriving);
                vehicle.Answers.TryGetValue(Legacy.Data.Audit.StatementProperties.MotorVehicleStatementProperties.ThirdPartyWasDriving, out var thirdPartyDriving);
                vehicle.Answers.TryGetValue(Legacy.Data.Audit.StatementProperties.MotorVehicleStatementProperties.DamageDescription, out var damageDescription);
                vehicle.Answers.TryGetValue(Legacy.Data.Audit.StatementProperties.MotorVehicleStatementProperties.WasTrailerAttached, out var trailerAttached);
                vehicle.Answers.TryGetValue(Legacy.Data.Audit.StatementProperties.MotorVehicleStatementProperties.WasVehicleTowed, out var vehicleTowerd);
                vehicle.Answers.TryGetValue(Legacy.Data.Audit.StatementProperties.MotorVehicleStatementProperties.IsCompanyVehicle, out var isCompanyVehicle);

                
                // A vehicle is incomplete when all four driver answers are stored as exactly
                // "False", when the damage description is empty, or when a company vehicle
                // ("True") lacks a trailer or towed answer. A missing driver answer is null, not
                // "False", so the driver test fails only when all four answers are stored.
                if (
                    (selfDriving == "False" &&
                     employeeDriving == "False" &&
                     contractorDriving == "False" &&
                     thirdPartyDriving == "False") ||
                    (string.IsNullOrEmpty(damageDescription) ||
                     (isCompanyVehicle == "True" && (string.IsNullOrEmpty(trailerAttached) || (string.IsNullOrEmpty(vehicleTowerd)))))
                )
                {
                    _isValidMV = false;
                    _validatedCarName = vehicle.Name;
                    await UserDialogs.Instance.AlertAsync(vehicle.Name, LocalizationStrings.IncopleteMVWarning, LocalizationStrings.OK);
                    break;
                }
                else
                {
                    _isValidMV = true;
                    _validatedCarName = string.Empty;
                }
            }
        }


        public override void OnDisappearing()
        {
            base.OnDisappearing();

            // Only the two option indexes act here; with no selection nothing is committed.
            switch (_radioSelection.SelectedIndex)
            {
                case 0:
                    Legacy.Data.Audit.ReportData.SharedInstance.ShouldAddNewMotorVehicle = true;
                    InitNewMotorVehicle();
                    break;
                case 1:
                    // Removes the blank vehicle created by an earlier index-0 exit, if there was
                    // one, so choosing index 1 undoes it.
                    Legacy.Data.Audit.ReportData.SharedInstance.CurrentStatementData.VehicleDataList.Remove(this._newVehicleData);
                    Legacy.Data.Audit.ReportData.SharedInstance.ShouldAddNewMotorVehicle = false;
                    break;
            }
        }
        
        /// <summary>
        /// Next is enabled only when some radio option is selected.
        /// </summary>
        private void Validate()
        {
            NavPage?.SetNextButtonEnabled(false);
            if (_radioSelection.SelectedIndex != -1)
            {
                NavPage?.SetNextButtonEnabled(true);
            }
        }

        /// <summary>
        /// Nothing is written here; the choice reaches ReportData through the selection handler and
        /// OnDisappearing.
        /// </summary>
        public override async Task GetUserAnswer()
        {
           
            
        }
        

        public override void CleanUp()
        {
            
        }

    
    }
}
