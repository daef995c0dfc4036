/*
 * Question view for marking injured areas on the lower body, showing a front/back toggle button, a
 * body selection view and a one-line summary label. The selection view reports each change through
 * its OnAreaSelected callback, which updates the label and enables Next only while
 * ReportData.SharedInstance.SelectedInjuryAreas is non-empty. Restoring answers replays every
 * stored area into the selection view, and cleanup removes the callback and the click handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SafetyProduct.CustomControls.Question_Views;
using SafetyProduct.Enums;
using SafetyProduct.Helpers;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Resources;
using Xamarin.Forms;

namespace SafetyProduct.Legacy.CustomControls.QuestionViews
{
	public class InjuryLocationLowerBodyQuestionView : QuestionView
	{
		private InjurySelectionLowerBodyView _selectionView;

		private Label _areasSelectedDisplay;

		private Button _showBacksideButton;

		public InjuryLocationLowerBodyQuestionView(QuestionObject question)
			: base(question)
		{
			_showBacksideButton = new Button
			{
				CornerRadius = 8,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Text = LocalizationStrings.ShowingFront,
				BorderWidth = 1.0,
				BorderColor = Colors.DarkBlue,
				BackgroundColor = Colors.DarkBlue,
				TextColor = Color.White,
				Margin = new Thickness(20.0, 0.0)
			};
			_showBacksideButton.Clicked += OnBackButtonSelected;
			_selectionView = new InjurySelectionLowerBodyView
			{
				OnAreaSelected = OnAreaSelectedChanged,
				HorizontalOptions = LayoutOptions.Center
			};
			_areasSelectedDisplay = new Label
			{
				TextColor = App.LookupColor("BlueTextColor"),
				FontSize = 16.0,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				HorizontalTextAlignment = TextAlignment.Center,
				LineBreakMode = LineBreakMode.TailTruncation,
				VerticalTextAlignment = TextAlignment.Center,
				Margin = new Thickness(10.0, 0.0)
			};
			contentLayout.Children.Add(_showBacksideButton);
			contentLayout.Children.Add(_selectionView);
			contentLayout.Children.Add(_areasSelectedDisplay);
			contentLayout.Spacing = 0.0;
			base.Content = contentLayout;
			// Sets the label from the selection view's static front and back index sets, so it
			// shows any current selection at construction.
			OnAreaSelectedChanged(BodyPickerHelper.CreateInjuriesString(InjurySelectionLowerBodyView.FrontIndexes, InjurySelectionLowerBodyView.BackIndexes));
		}

		public override async Task GetUserAnswer()
		{
			Dictionary<string, string> answers = new Dictionary<string, string>();
			int i;
			// Each integer from 1 to 66 is named as an InjuryArea and marked "True" or "False"
			// depending on whether SelectedInjuryAreas contains it.
			for (i = 1; i <= 66; i++)
			{
				string name = System.Enum.GetName(typeof(InjuryArea), i);
				if (ReportData.SharedInstance.SelectedInjuryAreas.Contains((InjuryArea)i))
				{
					answers.Add(name, "True");
				}
				else
				{
					answers.Add(name, "False");
				}
			}
		}

		public override void RetrieveStoredAnswers()
		{
			base.RetrieveStoredAnswers();
			foreach (InjuryArea selectedInjuryArea in ReportData.SharedInstance.SelectedInjuryAreas)
			{
				// Each stored area is passed to AttemptShowArea, so the body view highlights the
				// saved selection.
				_selectionView.AttemptShowArea(selectedInjuryArea);
			}
			NavPage?.SetNextButtonEnabled(ReportData.SharedInstance.SelectedInjuryAreas.Any());
		}

		public override void CleanUp()
		{
			// Clearing the callback and the click handler stops the selection view and the button
			// from calling into this view after cleanup.
			_selectionView.OnAreaSelected = null;
			_showBacksideButton.Clicked -= OnBackButtonSelected;
		}

		private void OnAreaSelectedChanged(string areasSelected)
		{
			_areasSelectedDisplay.Text = areasSelected;
			NavPage?.SetNextButtonEnabled(ReportData.SharedInstance.SelectedInjuryAreas.Any());
		}

		private void OnBackButtonSelected(object sender, EventArgs args)
		{
			// Each click flips which side of the body is selectable, and the button text switches
			// between the "back" and "showing front" strings to match.
			_selectionView.BackSelection = !_selectionView.BackSelection;
			if (sender is Button button)
			{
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
}
