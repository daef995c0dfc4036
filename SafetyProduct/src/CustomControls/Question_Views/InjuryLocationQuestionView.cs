/*
 * Shows a body diagram on which the user marks injured areas, with a button that flips between
 * front and back and a label listing the chosen areas. Selection state lives in
 * InjurySelectionView and ReportData.SharedInstance.SelectedInjuryAreas. Restoring asks the
 * diagram to show each stored area and always enables Next.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SafetyProduct.Enums;
using SafetyProduct.Helpers;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Resources;
using Xamarin.Forms;

namespace SafetyProduct.CustomControls.Question_Views
{
    public class InjuryLocationQuestionView : QuestionView
    {
        InjurySelectionView _selectionView;

        Label _areasSelectedDisplay;
        Button _showBacksideButton;

        public InjuryLocationQuestionView(QuestionObject question) : base(question)
        {
            _showBacksideButton = new Button
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = LocalizationStrings.ShowingFront,
                CornerRadius = 8,
                BorderWidth = 1,
                BorderColor = Colors.DarkBlue,
                BackgroundColor = Colors.DarkBlue,
                TextColor = Color.White,
                Margin = new Thickness(20, 0, 20, 0)
            };
            _showBacksideButton.Clicked += OnBackButtonSelected;

            _selectionView = new InjurySelectionView
            {
                HorizontalOptions = LayoutOptions.Center
            };

            // The diagram reports its selection as text through this callback, which updates the
            // label below it.
            _selectionView.OnAreaSelected = OnAreaSelectedChanged;

            _areasSelectedDisplay = new Label
            {
                TextColor = App.LookupColor("BlueTextColor"),
                FontSize = 16,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                Margin = new Thickness(10, -60, 10, 0)
            };

            contentLayout.Children.Add(_showBacksideButton);
            contentLayout.Children.Add(_selectionView);
            contentLayout.Children.Add(_areasSelectedDisplay);
            contentLayout.Spacing = 0;
            Content = contentLayout;

            // Fills the label at once from the diagram's static front and back indexes, so areas
            // chosen earlier are listed before any tap.
            OnAreaSelectedChanged(BodyPickerHelper.CreateInjuriesString(InjurySelectionView.FrontIndexes, InjurySelectionView.BackIndexes));
        }

        /// <summary>
        /// Walks InjuryArea values 1 to 66 and maps each enum name to "True" or "False". For
        /// example, value 3 maps to "True" when that area is in SelectedInjuryAreas.
        /// </summary>
        public override async Task GetUserAnswer()
        {
            var dict = new Dictionary<string, string>();

            for (var i = 1; i <= 66; i++)
            {
                var val = Enum.GetName(typeof(InjuryArea), i);
                if (ReportData.SharedInstance.SelectedInjuryAreas.Contains((InjuryArea)i))
                    dict.Add(val, "True");
                else
                    dict.Add(val, "False");
            }
        }

        public override void RetrieveStoredAnswers()
        {
            base.RetrieveStoredAnswers();

            // Each stored area is passed to the diagram, which decides whether it can show it.
            foreach (var area in ReportData.SharedInstance.SelectedInjuryAreas)
            {
                _selectionView.AttemptShowArea(area);
            }

            NavPage.SetNextButtonEnabled(true);
        }

        /// <summary>
        /// Detaches the callback and the click handler; base cleanup is not called here.
        /// </summary>
        public override void CleanUp()
        {
            _selectionView.OnAreaSelected = null;
            _showBacksideButton.Clicked -= OnBackButtonSelected;
        }

        void OnAreaSelectedChanged(string areasSelected)
        {
            _areasSelectedDisplay.Text = areasSelected;
        }

        /// <summary>
        /// Flips the side shown and relabels the clicked button to match the new side.
        /// </summary>
        void OnBackButtonSelected(object sender, EventArgs args)
        {
            _selectionView.BackSelection = !_selectionView.BackSelection;
            var button = sender as Button;

            if (_selectionView.BackSelection)
            {
                button.Text = LocalizationStrings.BackUpperCase;
            }
            else
            {
                button.Text = LocalizationStrings.ShowingFront;
            }
        }
    }
}
