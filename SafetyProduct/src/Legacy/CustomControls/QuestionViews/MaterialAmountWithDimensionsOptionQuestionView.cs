/*
 * Collects where a hazardous release happened (country and nearest town) and the list of released
 * materials, all kept on the shared ReportData current statement. Each entry writes its text into
 * Answers on every keystroke. Adding or editing a material opens a modal MaterialAmountPopupPage
 * and waits for one "MaterialResponse" message. Each accepted response updates the observable
 * collection, copies it into MaterialsDataList and reruns Validate, which enables Next only when
 * both texts are non-blank and MaterialsDataList is non-empty. The list's height is recomputed on
 * every collection change, because the list sits inside a stack layout and is sized by hand.
 */
namespace SafetyProduct.Legacy.CustomControls.QuestionViews
{
    using SafetyProduct.Legacy.Cells;
    using SafetyProduct.CustomControls.Question_Views;
    using SafetyProduct.Legacy.Data.Audit;
    using SafetyProduct.Legacy.Pages;
    using SafetyProduct.Resources;
    using SafetyProduct.Models.Draft;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Acr.UserDialogs;
    using Xamarin.CommunityToolkit.ObjectModel;
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;

    public class MaterialAmountWithDimensionsOptionQuestionView : QuestionView
    {
        /// <summary>
        /// Row height per platform, set in the constructor; it is used as the list's RowHeight and
        /// as the base of SetCollectionHeight.
        /// </summary>
        int ROW_HEIGHT;
        CustomBorderEntry _countryEntry;
        CustomBorderEntry _cityEntry;
        StackLayout _materialsStack;
        System.Collections.ObjectModel.ObservableCollection<StatementMaterialViewModel> _materialsCollection;
        ListView _mvList;

        public MaterialAmountWithDimensionsOptionQuestionView(QuestionObject questionObject) : base(questionObject)
        {
            // This must be assigned before InitUi, since InitUi builds the list and calls
            // SetCollectionHeight with it.
            ROW_HEIGHT = Device.RuntimePlatform == "iOS" ? 55 : 45;
            InitUi();
        }

        public override void RetrieveStoredAnswers()
        {
            base.RetrieveStoredAnswers();
            // Validate reads the entries and MaterialsDataList directly, so calling it here brings
            // the Next button in line with the restored state.
            Validate();
        }

        /// <summary>
        /// Left empty because every answer is already written to ReportData as it changes.
        /// </summary>
        public override async Task GetUserAnswer()
        {
        }

        public override void CleanUp()
        {
        }

        async Task EditMaterialAsync(StatementMaterialViewModel selectedMaterial)
        {
            if (selectedMaterial != null && selectedMaterial is StatementMaterialViewModel)
            {
                MaterialAmountPopupPage popupPage = new MaterialAmountPopupPage(selectedMaterial);
                await Navigation.PushModalAsync(popupPage);
                // The subscription is made after the modal push completes, and the handler
                // unsubscribes first. Each popup therefore delivers at most one response, and
                // repeated edits don't stack handlers.
                MessagingCenter.Subscribe<StatementMaterialViewModel>(this, "MaterialResponse", (obj) =>
                {
                    //Unsubscribe
                    MessagingCenter.Unsubscribe<StatementMaterialViewModel>(this, "MaterialResponse");

                    // A null response, or one whose Id is -1, leaves the list unchanged.
                    if (obj != null && obj.Id != -1)
                    {
                        // The commands are rebound to the received object so that later delete and
                        // edit actions act on that instance.
                        obj.DeleteCommand = new AsyncCommand(() => RemoveMaterialAsync(obj));
                        obj.EditCommand = new AsyncCommand(() => EditMaterialAsync(obj));

                        //Replacing the material
                        int editedMaterialIndex = _materialsCollection.IndexOf(obj);
                        // IndexOf returns -1 when the received object isn't in the collection, and
                        // then nothing is replaced. Otherwise the item is removed and reinserted
                        // at the same index, for example at index 2, so its position is kept while
                        // the list is told it changed.
                        if (editedMaterialIndex > -1)
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                _materialsCollection.RemoveAt(editedMaterialIndex);
                                _materialsCollection.Insert(editedMaterialIndex, obj);
                                // MaterialsDataList is replaced with a fresh copy of the
                                // collection, and Validate then checks the Count of that copy.
                                ReportData.SharedInstance.CurrentStatementData.MaterialsDataList = new List<StatementMaterialViewModel>(_materialsCollection);
                                this.Validate();
                            });
                        }
                    }
                }, null);
            }
        }

        async Task RemoveMaterialAsync(StatementMaterialViewModel selectedMaterial)
        {
            if (selectedMaterial != null && selectedMaterial is StatementMaterialViewModel)
            {
                // ConfirmAsync takes the message, title, confirm text and cancel text; the
                // material is deleted only if the user confirms.
                if (await Acr.UserDialogs.UserDialogs.Instance.ConfirmAsync(LocalizationStrings.DoYouWantToDeleteMaterialQuestion,
                    LocalizationStrings.Delete,
                    LocalizationStrings.Yes,
                    LocalizationStrings.No))
                {
                    // Removing the item raises CollectionChanged, which resizes the list through
                    // MvCollectionChanged.
                    _materialsCollection.Remove(selectedMaterial);
                    ReportData.SharedInstance.CurrentStatementData.MaterialsDataList = new List<StatementMaterialViewModel>(_materialsCollection);
                    this.Validate();
                }
            }
        }

        /// <summary>
        /// Runs on every add, remove or replace, so the list's height always follows the item
        /// count.
        /// </summary>
        void MvCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            SetCollectionHeight();
        }

        void InitUi()
        {
            // AddUiElements runs first because it creates _materialsStack, which the list is added
            // to below.
            AddUiElements();

            // The collection is seeded from the materials already stored on the statement, so
            // materials entered earlier reappear.
            _materialsCollection = new System.Collections.ObjectModel.ObservableCollection<StatementMaterialViewModel>(ReportData.SharedInstance.CurrentStatementData.MaterialsDataList);
            // Each lambda captures its own item, so each row's delete and edit commands act on
            // that row.
            _materialsCollection.ForEach((selectedMaterial) => selectedMaterial.DeleteCommand = new AsyncCommand(() => RemoveMaterialAsync(selectedMaterial)));
            _materialsCollection.ForEach((selectedMaterial) => selectedMaterial.EditCommand = new AsyncCommand(() => EditMaterialAsync(selectedMaterial)));
            // Detaching before attaching keeps at most one handler attached to the collection.
            _materialsCollection.CollectionChanged -= MvCollectionChanged;
            _materialsCollection.CollectionChanged += MvCollectionChanged;

            _mvList = new ListView
            {
                ItemsSource = _materialsCollection,
                RowHeight = ROW_HEIGHT,
                ItemTemplate = new DataTemplate(typeof(MaterialCell)),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Start,
                HasUnevenRows = true,
                SelectionMode = ListViewSelectionMode.None,
                SeparatorVisibility = SeparatorVisibility.None
            };
            // This must run after _mvList is assigned, because SetCollectionHeight writes its
            // HeightRequest.
            SetCollectionHeight();
            _materialsStack.Children.Add(_mvList);
            contentLayout.Children.Add(_materialsStack);
        }

        void AddUiElements()
        {
            Label countryNameLabel = new Label { Text = LocalizationStrings.WhatCountryDidRelease, FontSize = 16 };
            countryNameLabel.TextColor = App.LookupColor("BlueTextColor");

            // A missing key gives an empty entry, which Validate counts as blank.
            string countryText = ((ReportData.SharedInstance.CurrentStatementData.Answers.ContainsKey("HazMatCountry")) ? ReportData.SharedInstance.CurrentStatementData.Answers["HazMatCountry"] : string.Empty);
            string cityNearestText = ((ReportData.SharedInstance.CurrentStatementData.Answers.ContainsKey("HazMatNearestCity")) ? ReportData.SharedInstance.CurrentStatementData.Answers["HazMatNearestCity"] : string.Empty);

            _countryEntry = new CustomBorderEntry { Text = countryText, FontSize = 13, TextColor = App.LookupColor("BlueTextColor"), HorizontalOptions = LayoutOptions.FillAndExpand, HasBorder = true, Placeholder = LocalizationStrings.Response, PlaceholderColor = Color.Gray, HeightRequest = 35, Margin = new Thickness(0, 7, 0, 0) };
            // Validate reads _countryEntry.Text directly, so running it before the answer is
            // stored does not change its result.
            _countryEntry.TextChanged += (object sender, TextChangedEventArgs args) =>
            {
                Validate();
                ReportData.SharedInstance.CurrentStatementData.Answers["HazMatCountry"] = _countryEntry.Text;
            };

            Label townNearestLabel = new Label { Text = LocalizationStrings.WhatIsTownNearest, FontSize = 16 };
            townNearestLabel.TextColor = App.LookupColor("BlueTextColor");

            _cityEntry = new CustomBorderEntry { Text = cityNearestText, FontSize = 13, TextColor = App.LookupColor("BlueTextColor"), HorizontalOptions = LayoutOptions.FillAndExpand, HasBorder = true, Placeholder = LocalizationStrings.Response, PlaceholderColor = Color.Gray, HeightRequest = 35, Margin = new Thickness(0, 7, 0, 0) };
            _cityEntry.TextChanged += (object sender, TextChangedEventArgs args) =>
            {
                Validate();
                ReportData.SharedInstance.CurrentStatementData.Answers["HazMatNearestCity"] = _cityEntry.Text;
            };

            // Opens the popup for a new material through AddNewMaterialCommandAsync.
            Button addMaterialButton = new Button { Text = LocalizationStrings.AddNewMaterial, Command = new AsyncCommand(AddNewMaterialCommandAsync), Margin = new Thickness(0, 10), HeightRequest = 45, CornerRadius = 8, BackgroundColor = Colors.DarkBlue, TextColor = Color.White, HorizontalOptions = LayoutOptions.FillAndExpand };
            _materialsStack = new StackLayout { BackgroundColor = Color.Transparent, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, Padding = new Thickness(20) };

            _materialsStack.Children.Add(countryNameLabel);
            _materialsStack.Children.Add(_countryEntry);
            _materialsStack.Children.Add(townNearestLabel);
            _materialsStack.Children.Add(_cityEntry);
            _materialsStack.Children.Add(addMaterialButton);
        }

        async Task AddNewMaterialCommandAsync()
        {
            // A new, empty view model is handed to the popup; it joins the list only when a
            // response with an Id other than -1 arrives.
            MaterialAmountPopupPage popupPage = new MaterialAmountPopupPage(new StatementMaterialViewModel());
            await Navigation.PushModalAsync(popupPage);
            MessagingCenter.Subscribe<StatementMaterialViewModel>(this, "MaterialResponse", (obj) =>
            {
                //Unsubscribe
                MessagingCenter.Unsubscribe<StatementMaterialViewModel>(this, "MaterialResponse");

                if (obj != null && obj.Id != -1)
                {
                    // The collection is bound to the ListView, so it is changed on the main
                    // thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        obj.DeleteCommand = new AsyncCommand(() => RemoveMaterialAsync(obj));
                        obj.EditCommand = new AsyncCommand(() => EditMaterialAsync(obj));

                        // Adding the item raises CollectionChanged, which grows the list height by
                        // one row.
                        _materialsCollection.Add(obj);
                        ReportData.SharedInstance.CurrentStatementData.MaterialsDataList = new List<StatementMaterialViewModel>(_materialsCollection);
                        this.Validate();
                    });
                }
            }, null);
        }

        /// <summary>
        /// Height equals ROW_HEIGHT × item count × a platform factor. With three items, iOS gives
        /// 55 × 3 × 1.2 = 198, and other platforms give 45 × 3 × 1.8 = 243. An empty list gets
        /// height 0.
        /// </summary>
        void SetCollectionHeight()
        {
            double multiplier = Device.RuntimePlatform == "iOS" ? 1.2 : 1.8;
            _mvList.HeightRequest = (ROW_HEIGHT) * _materialsCollection.Count * multiplier;
        }

        void Validate()
        {
            // The null-conditional operators treat an entry that doesn't exist yet as blank, so
            // Next stays disabled.
            if (string.IsNullOrWhiteSpace(_countryEntry?.Text) || string.IsNullOrWhiteSpace(_cityEntry?.Text) || ReportData.SharedInstance.CurrentStatementData.MaterialsDataList.Count == 0)
            {
                NavPage.SetNextButtonEnabled(false);
            }
            else
            {
                NavPage.SetNextButtonEnabled(true);
            }
        }
    }
}
