/*
 * Builds the action-required page in code, binding each control to the view model by property
 * name. On appearing, it reloads the view model, waits, then scrolls to the completion-status
 * selector and focuses the explanation editor.
 */
using System;
using System.Threading.Tasks;
using SafetyProduct.Converters;
using SafetyProduct.CustomControls;
using SafetyProduct.Localization;
using SafetyProduct.ViewModels.Inspections.Score;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Views.Inspections
{
    public partial class ActionRequiredPage : ContentPage
    {
        /// <summary>
        /// Set only by InitializeComponent; OnAppearing reads this field and ResolvedSelection, so
        /// the constructor must build the layout first.
        /// </summary>
        private ExpandableEditor explanationEditor;
        private AuditRadioSelection ResolvedSelection;

        public ActionRequiredPage()
        {
            InitializeComponent();
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            if (BindingContext != null)
            {
                var vm = BindingContext as ActionRequiredPageViewModel;
                if (vm != null)
                    ((ActionRequiredPageViewModel)BindingContext).ReLoad();

                // Waits 1.7 seconds before scrolling and focusing.
                await Task.Delay(1700);
                await ResolvedSelection.ScrollTo(0, 0, ScrollToPosition.MakeVisible, true);
                await explanationEditor.Focus();
            }
        }

        private static BindingBase Translate(string key)
        {
            // Gives code the same localized binding that the TranslateExtension produces in
            // markup.
            return ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        /// <summary>
        /// IsAssignedToEmployee and its inverse show either the employee button or the contractor
        /// controls, never both.
        /// </summary>
        private void InitializeComponent()
        {
            var boolInverseConverter = new InverseBooleanConverter();
            Resources = new ResourceDictionary();
            Resources.Add("boolInverseConverter", boolInverseConverter);
            this.SetDynamicResource(VisualElement.BackgroundColorProperty, "backgroundPageColor");

            var mainGrid = new Grid();
            mainGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "backgroundPageColor");
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            // Navigation bar
            var navigationBar = new NavigationBar();
            Grid.SetRow(navigationBar, 0);
            navigationBar.SetBinding(NavigationBar.TitleProperty, Translate("ActionRequired"));
            navigationBar.SetDynamicResource(VisualElement.BackgroundColorProperty, "NavigationBarColor");
            navigationBar.SetValue(NavigationBar.ShowBottomLineProperty, false);

            var backButton = new Button
            {
                Margin = new Thickness(10, 0),
                BackgroundColor = Color.Transparent,
                FontSize = 16,
                TextColor = Color.White
            };
            backButton.SetBinding(Button.TextProperty, Translate("Back"));
            backButton.SetBinding(Button.CommandProperty, "BackCommand");
            navigationBar.LeftToolbarItems.Add(backButton);

            var cancelButton = new Button
            {
                Margin = new Thickness(15, 0),
                BackgroundColor = Color.Transparent,
                FontSize = 17,
                TextColor = Color.White
            };
            cancelButton.SetBinding(Button.TextProperty, Translate("Cancel"));
            cancelButton.SetBinding(Button.CommandProperty, "CancelCommand");
            navigationBar.RightToolbarItems.Add(cancelButton);
            mainGrid.Children.Add(navigationBar);

            // Scrollable content
            var scrollView = new ScrollView { VerticalOptions = LayoutOptions.FillAndExpand };
            Grid.SetRow(scrollView, 1);

            var contentLayout = new StackLayout
            {
                Spacing = 20,
                Margin = new Thickness(10, 0)
            };

            var problemLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = 18,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Center
            };
            problemLabel.SetBinding(Label.TextProperty, "Problem");
            problemLabel.SetDynamicResource(Label.TextColorProperty, "BlueTextColor");
            contentLayout.Children.Add(problemLabel);

            var separator = new BoxView
            {
                HeightRequest = 0.5,
                BackgroundColor = Color.Gray,
                Margin = new Thickness(16, 0),
                VerticalOptions = LayoutOptions.Start
            };
            contentLayout.Children.Add(separator);

            var questionLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = 17,
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Center
            };
            questionLabel.SetBinding(Label.TextProperty, Translate("HowCanThisBeResolvedQuestion"));
            questionLabel.SetDynamicResource(Label.TextColorProperty, "BlueTextColor");
            contentLayout.Children.Add(questionLabel);

            var editorFrame = new Grid
            {
                Padding = new Thickness(1),
                BackgroundColor = Color.Gray,
                HorizontalOptions = LayoutOptions.Center
            };
            explanationEditor = new ExpandableEditor { HorizontalOptions = LayoutOptions.Fill };
            explanationEditor.StyleId = "explanationEditor";
            explanationEditor.SetBinding(Editor.PlaceholderProperty, Translate("ActionText"));
            explanationEditor.SetBinding(Editor.TextProperty, "HowCanBeResolved");
            explanationEditor.SetDynamicResource(Editor.TextColorProperty, "BlueTextColor");
            explanationEditor.SetDynamicResource(VisualElement.BackgroundColorProperty, "backgroundEditorColor");
            editorFrame.Children.Add(explanationEditor);
            contentLayout.Children.Add(editorFrame);

            // Completion status
            var completionStatusLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
                FontSize = 16
            };
            completionStatusLabel.SetDynamicResource(Label.TextColorProperty, "BlueTextColor");
            completionStatusLabel.SetBinding(Label.TextProperty, Translate("CompletionStatus"));
            contentLayout.Children.Add(completionStatusLabel);

            var completionStatusLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0, 0, 0, 15)
            };
            ResolvedSelection = new AuditRadioSelection();
            ResolvedSelection.StyleId = "ResolvedSelection";
            ResolvedSelection.SetBinding(VisualElement.IsEnabledProperty, "IsFailResolved");
            ResolvedSelection.SetBinding(AuditRadioSelection.SelectedIndexBindProperty, "CompletionStatusSelectedIndex");
            ResolvedSelection.SetBinding(AuditRadioSelection.CheckedCommandsProperty, "CheckedCommands");
            ResolvedSelection.SetBinding(AuditRadioSelection.TextDisplaysProperty, "CompletionStatusTextValues");
            completionStatusLayout.Children.Add(ResolvedSelection);
            contentLayout.Children.Add(completionStatusLayout);

            // Assignment
            var assignToLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = 16,
                HorizontalOptions = LayoutOptions.Center
            };
            assignToLabel.SetBinding(Label.TextProperty, Translate("WhoAssignToQuestion"));
            assignToLabel.SetDynamicResource(Label.TextColorProperty, "BlueTextColor");
            contentLayout.Children.Add(assignToLabel);

            var assignedToSelection = new AuditRadioSelection();
            assignedToSelection.SetBinding(AuditRadioSelection.SelectedIndexBindProperty, "AssignedToSelectedIndex");
            assignedToSelection.SetBinding(AuditRadioSelection.CheckedCommandsProperty, "AssignedToCommands");
            assignedToSelection.SetBinding(AuditRadioSelection.TextDisplaysProperty, "AssignedToTextValues");
            contentLayout.Children.Add(assignedToSelection);

            var employeeButton = new Button
            {
                HeightRequest = 45,
                BorderColor = Color.FromHex("#D8D8D8"),
                BorderWidth = 1,
                FontSize = 16,
                CornerRadius = 8,
                Padding = new Thickness(5)
            };
            employeeButton.SetDynamicResource(VisualElement.BackgroundColorProperty, "summaryTileColor");
            employeeButton.SetBinding(Button.CommandProperty, "ChooseEmployeeCommand");
            employeeButton.SetDynamicResource(Button.TextColorProperty, "BlueTextColor");
            employeeButton.SetBinding(Button.CommandParameterProperty, ".");
            employeeButton.SetBinding(Button.TextProperty, "EmployeeName");
            employeeButton.SetBinding(VisualElement.IsVisibleProperty, "IsAssignedToEmployee");
            contentLayout.Children.Add(employeeButton);

            var contractorButton = new Button
            {
                HeightRequest = 45,
                BorderColor = Color.FromHex("#D8D8D8"),
                BorderWidth = 1,
                FontSize = 16,
                CornerRadius = 8,
                Padding = new Thickness(5)
            };
            contractorButton.SetDynamicResource(Button.TextColorProperty, "BlueTextColor");
            contractorButton.SetBinding(Button.TextProperty, "ContractorName");
            contractorButton.SetBinding(Button.CommandProperty, "ChooseContractorCommand");
            contractorButton.SetBinding(Button.CommandParameterProperty, ".");
            contractorButton.SetDynamicResource(VisualElement.BackgroundColorProperty, "summaryTileColor");
            contractorButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsAssignedToEmployee", converter: boolInverseConverter));
            contentLayout.Children.Add(contractorButton);

            var contractorInformationLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 14
            };
            contractorInformationLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsAssignedToEmployee", converter: boolInverseConverter));
            contractorInformationLabel.SetBinding(Label.TextProperty, "ContractorInformation");
            contractorInformationLabel.SetDynamicResource(Label.TextColorProperty, "BlueTextColor");
            contentLayout.Children.Add(contractorInformationLabel);

            // Resolution
            var resolutionLayout = new StackLayout();
            resolutionLayout.SetBinding(VisualElement.IsVisibleProperty, "IsResolvedRadioSelected");

            var resolutionLabel = new StandardLabel
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 16
            };
            resolutionLabel.SetBinding(Label.TextProperty, Translate("Resolution"));
            resolutionLayout.Children.Add(resolutionLabel);

            var resolutionEditor = new ExpandableEditor { HorizontalOptions = LayoutOptions.FillAndExpand };
            resolutionEditor.SetBinding(Editor.PlaceholderProperty, Translate("Required"));
            resolutionEditor.SetBinding(Editor.TextProperty, "Resolution");
            resolutionEditor.SetDynamicResource(VisualElement.BackgroundColorProperty, "summaryTileColor");
            resolutionEditor.SetDynamicResource(Editor.TextColorProperty, "BlueTextColor");
            resolutionLayout.Children.Add(resolutionEditor);
            contentLayout.Children.Add(resolutionLayout);

            // Due date
            var dueDateLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 10
            };
            dueDateLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsCompleted", converter: boolInverseConverter));

            var dueDateLabel = new StandardLabel
            {
                VerticalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.Bold,
                FontSize = 16
            };
            dueDateLabel.SetBinding(Label.TextProperty, Translate("DueDate"));
            dueDateLayout.Children.Add(dueDateLabel);

            var dueDatePicker = new LocalizedDatePicker
            {
                HeightRequest = 45,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            dueDatePicker.SetBinding(DatePicker.MinimumDateProperty, "MinimumDate");
            dueDatePicker.SetBinding(DatePicker.FormatProperty, Translate("DateTimeFormatShort"));
            dueDatePicker.SetDynamicResource(VisualElement.BackgroundColorProperty, "summaryTileColor");
            dueDatePicker.SetDynamicResource(DatePicker.TextColorProperty, "BlueTextColor");
            dueDatePicker.SetBinding(DatePicker.DateProperty, "DueDate");
            dueDateLayout.Children.Add(dueDatePicker);
            contentLayout.Children.Add(dueDateLayout);

            // Completed date
            var completedLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(0, 0, 0, 15)
            };
            completedLayout.SetBinding(VisualElement.IsVisibleProperty, "IsCompleted");

            var completedLabel = new StandardLabel
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 16
            };
            completedLabel.SetDynamicResource(Label.TextColorProperty, "BlueTextColor");
            completedLabel.SetBinding(Label.TextProperty, Translate("Completed"));
            completedLayout.Children.Add(completedLabel);

            var completedDatePicker = new LocalizedDatePicker
            {
                MinimumDate = new DateTime(1900, 1, 1),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            completedDatePicker.SetBinding(DatePicker.FormatProperty, Translate("DateTimeFormatShort"));
            completedDatePicker.SetDynamicResource(VisualElement.BackgroundColorProperty, "summaryTileColor");
            completedDatePicker.SetDynamicResource(DatePicker.TextColorProperty, "BlueTextColor");
            completedDatePicker.SetBinding(DatePicker.DateProperty, "CompletedDate", BindingMode.TwoWay);
            completedLayout.Children.Add(completedDatePicker);
            contentLayout.Children.Add(completedLayout);

            // Assign button, disabled while the explanation is empty
            var assignButton = new StandardButton
            {
                HeightRequest = 45,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                FontSize = 18,
                Margin = new Thickness(0, 20),
                IsEnabled = true
            };
            assignButton.SetBinding(Button.TextProperty, Translate("Assign"));
            assignButton.SetBinding(Button.CommandProperty, "AssignCommand");

            var emptyExplanationTrigger = new DataTrigger(typeof(StandardButton))
            {
                Binding = new Binding("Text.Length", source: explanationEditor),
                Value = "0"
            };
            emptyExplanationTrigger.Setters.Add(new Setter { Property = VisualElement.IsEnabledProperty, Value = false });
            assignButton.Triggers.Add(emptyExplanationTrigger);
            contentLayout.Children.Add(assignButton);

            scrollView.Content = contentLayout;
            mainGrid.Children.Add(scrollView);

            Content = mainGrid;
        }
    }
}
