/*
 * Holds the score state for one audit question and opens the page that sets or reviews it.
 * ScoreReviewCommand opens ScoreSetNumberPage wrapped in a NavigationPage when no score exists,
 * and ScoreReviewPage otherwise. Each page's view model receives the question, this view model and
 * the parent view model. Setting a different ScoreValue refreshes ScoreColor and ButtonText and
 * then raises ScoreHandler.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Resources;
using SafetyProduct.ViewModels;
using SafetyProduct.ViewModels.Inspections.Score;
using SafetyProduct.Views.Inspections;
using SafetyProduct.Views.Inspections.Score;
using Xamarin.Forms;

namespace SafetyProduct.Legacy.ViewModels
{
    public class OneToFiveItemScoreViewModel : BaseViewModel
    {
        private readonly AuditQuestion _question;
        private int? _scoreValue;
        private string _scoreLabel;
        private string _scoreCountLabel;
        private bool _isVisibleFooter;
        private ICommand _scoreReviewCommand;

        public OneToFiveItemScoreViewModel(INavigation navigation, AuditQuestion question, AuditQuestionViewModel parentViewModel) : base(navigation)
        {
            _question = question;
            ParentViewModel = parentViewModel;
        }

        /// <summary>
        /// Raised after each real change of ScoreValue, once the dependent properties have been
        /// re-raised.
        /// </summary>
        public event Action ScoreHandler;

        public AuditQuestionViewModel ParentViewModel { get; set; }

        public ScoreItemFullModel ScoreItemFullModel { get; set; }

        public int? Threshold { get; set; }

        public string ScoreLabel
        {
            get => _scoreLabel;
            set => SetProperty(ref _scoreLabel, value);
        }

        public int? ScoreValue
        {
            get => _scoreValue;
            set
            {
                // Assigning the same value again stops here, so ScoreHandler listeners are not
                // notified.
                if (!SetProperty(ref _scoreValue, value))
                {
                    return;
                }

                RaisePropertyChanged(nameof(ScoreColor));
                RaisePropertyChanged(nameof(ButtonText));
                ScoreHandler?.Invoke();
            }
        }

        /// <summary>
        /// Gray when unscored, red at or below Threshold, otherwise green; with Threshold 2, a
        /// score of 2 is red and 3 is green. A null Threshold makes the lifted comparison false, so
        /// every score shows green.
        /// </summary>
        public Color ScoreColor => ScoreValue == null ? Color.Gray : ScoreValue <= Threshold ? Color.Red : Color.Green;

        /// <summary>
        /// Unscored items show the Score label and scored ones the Review label.
        /// </summary>
        public string ButtonText => ScoreValue == null ? LocalizationStrings.Score : LocalizationStrings.Review;

        public string ScoreCountLabel
        {
            get => _scoreCountLabel;
            set => SetProperty(ref _scoreCountLabel, value);
        }

        public bool IsVisibleFooter
        {
            get => _isVisibleFooter;
            set => SetProperty(ref _isVisibleFooter, value);
        }

        public ICommand ScoreReviewCommand => _scoreReviewCommand ?? (_scoreReviewCommand = new Command(async () => await OnScoreReviewAsync()));

        private async Task OnScoreReviewAsync()
        {
            // Only the set-number page is wrapped in a NavigationPage; the review page is pushed
            // modally as it is.
            if (ScoreValue == null)
            {
                var setNumberViewModel = new ScoreSetNumberPageViewModel(Navigation, _question, this, ParentViewModel);
                await Navigation.PushModalAsync(new NavigationPage(new ScoreSetNumberPage(setNumberViewModel)));
            }
            else
            {
                var reviewViewModel = new ScoreReviewPageViewModel(Navigation, _question, this, ParentViewModel);
                await Navigation.PushModalAsync(new ScoreReviewPage(reviewViewModel));
            }
        }
    }
}
