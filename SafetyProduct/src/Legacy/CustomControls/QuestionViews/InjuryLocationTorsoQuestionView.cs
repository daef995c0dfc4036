/*
 * Shows a torso injury-location question as a side toggle button, a tappable body picker and a
 * summary label, stacked with no spacing in the inherited content layout. Selections live in
 * ReportData.SharedInstance.SelectedInjuryAreas. The picker updates that selection on each tap,
 * and this view reads it back when answers are restored or gathered. The picker reports each
 * change through a callback that rewrites the label. CleanUp detaches that callback and the button
 * handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SafetyProduct.Contracts.Dependencies;
using SafetyProduct.CustomControls.Question_Views;
using SafetyProduct.Custom_Rendered;
using SafetyProduct.Enums;
using SafetyProduct.Helpers;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Resources;
using SafetyProduct.Utilities;
using Xamarin.Forms;

namespace SafetyProduct.Legacy.CustomControls.QuestionViews
{
    public class InjuryLocationTorsoQuestionView : QuestionView
    {
        InjurySelectionTorsoView _selectionView;
        Label _areasSelectedDisplay;

        Button _showBacksideButton;

        public InjuryLocationTorsoQuestionView(QuestionObject question) : base(question)
        {
            _showBacksideButton = new Button()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = LocalizationStrings.ShowingFront,
                CornerRadius = 8,
                BorderWidth = 1,
                BorderColor = Colors.DarkBlue,
                BackgroundColor = Colors.DarkBlue,
                TextColor = Color.White,
                Margin = new Thickness(20.0, 0)
            };

            // Only the side switch is handled here; the picker redraws itself when its
            // BackSelection changes.
            _showBacksideButton.Clicked += OnBackButtonSelected;

            _selectionView = new InjurySelectionTorsoView()
            {
                HorizontalOptions = LayoutOptions.Center
            };
            _selectionView.OnAreaSelected = OnAreaSelectedChanged;
            // The negative top margin of 60 pulls the summary label up over the lower part of the
            // body image rather than below it.
            _areasSelectedDisplay = new Label()
            {
                TextColor = App.LookupColor("BlueTextColor"),
                FontSize = 16,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.NoWrap,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(10.0, -60, 0, 0)
            };
         
            contentLayout.Children.Add(_showBacksideButton);            
            contentLayout.Children.Add(_selectionView);
            contentLayout.Children.Add(_areasSelectedDisplay);
            contentLayout.Spacing = 0.0;

            Content = contentLayout;

            // Fills the label from the current shared selection at construction, so areas already
            // chosen are summarized before any tap.
            OnAreaSelectedChanged(BodyPickerHelper.CreateInjuriesString(InjurySelectionTorsoView.FrontIndexes, InjurySelectionTorsoView.BackIndexes));
        }

        /// <summary>
        /// Walks enum values 1 through 66 and pairs each area's name with "True" if it is in the
        /// shared selection and "False" otherwise; with only the value 5 selected, that one name
        /// maps to "True" and the other 65 to "False".
        /// </summary>
        public override async Task GetUserAnswer()
        {
            Dictionary<string, string> selectionKeyedValues = new Dictionary<string, string>();
            for(int i = 1; i <= 66; i++)
            {
                string selectionKey = Enum.GetName(typeof(InjuryArea), i);

                if (ReportData.SharedInstance.SelectedInjuryAreas.Contains((InjuryArea)i))
                {
                    selectionKeyedValues.Add(selectionKey, "True");
                }
                else
                {
                    selectionKeyedValues.Add(selectionKey, "False");
                }
            }
        }

        public override void RetrieveStoredAnswers()
        {
            base.RetrieveStoredAnswers();

            // AttemptShowArea skips areas that belong to the side not in view, so only overlays
            // for the visible side are drawn here.
            foreach (InjuryArea area in ReportData.SharedInstance.SelectedInjuryAreas)
            {
                _selectionView.AttemptShowArea(area);
            }

            // The next button is enabled whether or not any area is stored.
            NavPage.SetNextButtonEnabled(true);
        }        

        public override void CleanUp()
        {
            // Detaching both handlers stops the picker and the button from calling back into this
            // view after cleanup.
            _selectionView.OnAreaSelected = null;
            _showBacksideButton.Clicked -= OnBackButtonSelected;
        }

        void OnAreaSelectedChanged(string areasSelected)
        {
            _areasSelectedDisplay.Text = areasSelected;
        }

        void OnBackButtonSelected(object sender, EventArgs args)
        {
            // Flipping BackSelection makes the picker clear its overlays, swap the background and
            // redraw stored areas for the new side; the button text then names the side now shown.
            _selectionView.BackSelection = !_selectionView.BackSelection;
            Button button = sender as Button;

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
