/*
 * Shows a question as a date picker and a time picker, fills them from any stored answer, and
 * writes the combined value back to the shared report data. The constructor builds the layout and
 * hooks both pickers' events. RetrieveStoredAnswers fills the pickers, GetUserAnswer saves the
 * answer and runs the question's follow-up action, and CleanUp removes the handlers. Both picker
 * events lead to CheckFutureTime, which pulls a time later than the current minute back to now
 * when the selected date is today.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using SafetyProduct.Legacy.Data;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Resources;
using Xamarin.Forms;

namespace SafetyProduct.CustomControls.Question_Views
{
    public class DateTimeQuestionView : QuestionView
    {
        private LocalizedDatePicker _dateSelection;
        private LocalizedTimePicker _timeSelection;
        public DateTimeQuestionView(QuestionObject question) : base(question)
        {
            contentLayout.Children.Add(new BoxView()
            {
                HeightRequest = 15
            });

            Image dateIcon = new Image()
            {
                Source = "calendar.png",
                WidthRequest = 50,
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.Center
            };
            // MaximumDate is fixed to the moment the view is built, so future days cannot be
            // picked. Later times on today's date are handled separately by CheckFutureTime.
            _dateSelection = new LocalizedDatePicker()
            {
                FontSize = 15,
                BackgroundColor = App.LookupColor("backgroundEditorColor"),
                TextColor = App.LookupColor("BlueTextColor"),
                Format = LocalizationStrings.DateTimeFormatShort,
                WidthRequest = 120,
                MaximumDate = DateTime.Now
            };
            _dateSelection.DateSelected += DateSelection_DateSelected;

            StackLayout datePickerStack = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                WidthRequest = 130,
                Spacing = 15,
                Children = { dateIcon, _dateSelection }
            };

            Image timeIcon = new Image()
            {
                Source = "clock.png",
                WidthRequest = 50,
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.Center
            };

            _timeSelection = new LocalizedTimePicker()
            {
                FontSize = 15,
                BackgroundColor = App.LookupColor("backgroundEditorColor"),
                TextColor = App.LookupColor("BlueTextColor"),
                WidthRequest = 120,
                PositiveActionText = LocalizationStrings.OK,
                NegativeActionText = LocalizationStrings.Cancel,
            };
            // The handler reacts only when the changed property is Time, so other property changes
            // are ignored.
            _timeSelection.PropertyChanged += TimeSelection_PropertyChanged;

            StackLayout timePickerStack = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                WidthRequest = 130,
                Spacing = 15,
                Children = { timeIcon, _timeSelection }
            };

            StackLayout dateAndTimeSelection = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.Center,
                Children = { datePickerStack, timePickerStack }
            };

            contentLayout.Children.Add(dateAndTimeSelection);
            Content = contentLayout;
        }

        public override async Task GetUserAnswer()
        {
            // Seconds are always dropped, so a picker time of 14:37 becomes 14:37:00 on the
            // selected day.
            DateTime date = new DateTime(_dateSelection.Date.Year, _dateSelection.Date.Month,
                _dateSelection.Date.Day, _timeSelection.Time.Hours,
                _timeSelection.Time.Minutes, 0);

            // The DateTime built above has unspecified kind, so zzz appends the device's local UTC
            // offset, giving text such as "T14:37:00 +01:00" after the date.
            var stringDateTime = date.ToString("yyyy-MM-ddTHH:mm:ss zzz", CultureInfo.InvariantCulture);
            // Only the first answer key is written.
            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[0], stringDateTime, false, SpecialQuestionType.None);
            DisplayedQuestion.ExecuteOnAnswer.Invoke(NavPage);
        }

        public override void RetrieveStoredAnswers()
        {
            base.RetrieveStoredAnswers();
            Dictionary<string, string> allAnswers = ReportData.SharedInstance.CurrentStatementData.Answers;

            DateTime dateObj = DateTime.Now;
            TimeSpan time;
            if (allAnswers.TryGetValue(DisplayedQuestion.AnswerKeys[0], out string storedAnswer))
            {
                // If every parse below fails, this value stays the current time, seconds included,
                // and the pickers show now.
                DateTime dateTimeObj = DateTime.Now;
                try
                {
                    // Dots become slashes so day-first text like "dd.MM.yyyy HH:mm:ss" can match
                    // the slash pattern below.
                    if (storedAnswer.Contains("."))
                    {
                        storedAnswer = storedAnswer.Replace(".", "/");
                    }
                    // Text with slashes that matches the exact day-first pattern is read that way.
                    // Anything else, including the ISO-style text from GetUserAnswer, goes to
                    // DateTime.Parse, which uses the current culture.
                    if (storedAnswer.Contains("/") && DateTime.TryParseExact(storedAnswer, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dayFirstDate))
                    {
                        dateTimeObj = dayFirstDate;
                    }
                    else
                    {
                        dateTimeObj = DateTime.Parse(storedAnswer);
                    }
                }
                catch(Exception)
                {
                    // If Parse throws, the exact day-first pattern is tried again. A second
                    // failure is swallowed, leaving the current time in place.
                    try
                    {
                        dateTimeObj = DateTime.ParseExact(storedAnswer, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                    }
                    catch(Exception)
                    {
                    }
                }
                dateObj = dateTimeObj.Date;
                time = dateTimeObj.TimeOfDay;
            }
            else
            {
                dateObj = DateTime.Now;
                // With no stored answer, the pickers start at the current time truncated to the
                // minute.
                time = new TimeSpan(dateObj.Hour, dateObj.Minute, 0);
            }

            // Next is enabled in both branches because the pickers always hold a value.
            NavPage.SetNextButtonEnabled(true);
            _dateSelection.Date = dateObj;
            _timeSelection.Time = time;
        }

        public override void CleanUp()
        {
            // Detaches the handlers attached in the constructor.
            _dateSelection.DateSelected -= DateSelection_DateSelected;
            _timeSelection.PropertyChanged -= TimeSelection_PropertyChanged;
        }

        private void CheckFutureTime()
        {
            DateTime now = DateTime.Now;

            // DayOfYear together with Year identifies today. The time is clamped only for a later
            // hour, or the same hour with a later minute. With now at 09:20, a pick of 09:45 or
            // 11:05 becomes 09:20, while 08:59 stays unchanged.
            if (_dateSelection.Date.DayOfYear == now.DayOfYear)
            {
                if (_dateSelection.Date.Year == now.Year)
                {
                    if(_timeSelection.Time.Hours == now.TimeOfDay.Hours)
                    {
                        if(_timeSelection.Time.Minutes > now.TimeOfDay.Minutes)
                        {
                            // Setting Time raises PropertyChanged again and re-enters this method.
                            // The clamped value is no longer later than now, so the second pass
                            // changes nothing.
                            _timeSelection.Time = new TimeSpan(now.TimeOfDay.Hours, now.TimeOfDay.Minutes, 0);
                        }
                    }
                    else if(_timeSelection.Time.Hours > now.TimeOfDay.Hours)
                    {
                        _timeSelection.Time = new TimeSpan(now.TimeOfDay.Hours, now.TimeOfDay.Minutes, 0);
                    }
                }
            }
        }

        private void DateSelection_DateSelected(object sender, DateChangedEventArgs e)
        {
            // Switching the date to today clamps a time that was already set later than now.
            CheckFutureTime();
        }

        private void TimeSelection_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(LocalizedTimePicker.Time))
            {
                CheckFutureTime();
            }
        }
    }
}
