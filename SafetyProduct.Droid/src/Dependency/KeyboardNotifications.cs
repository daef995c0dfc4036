/*
 * Meets the keyboard-notification contract with no-op members: each method accepts its arguments
 * and returns without storing or invoking any callback.
 */
using System;
using Xamarin.Forms;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Contracts.Dependencies;

namespace SafetyProduct.Droid.Dependency
{
    public class KeyboardNotifications : IKeyboardNotifications
    {
        public void RegisterForKeyboardHasHidden(QuestionID questionId, Action<Rectangle> hiddenAction)
        {
        }

        public void RegisterForKeyboardHasShown(QuestionID questionId, Action<Rectangle> shownAction)
        {
        }

        public void RemoveNotificationsForQuestion(QuestionID questionId)
        {
        }
    }
}
