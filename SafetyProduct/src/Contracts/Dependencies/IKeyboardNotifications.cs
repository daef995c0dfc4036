/*
 * Lets question views register callbacks for keyboard shown and hidden events, keyed by question
 * id, and remove all callbacks for one question.
 */
using System;
using SafetyProduct.Legacy.Data.Audit;
using Xamarin.Forms;

namespace SafetyProduct.Contracts.Dependencies
{
    public interface IKeyboardNotifications
    {
        void RegisterForKeyboardHasShown(QuestionID questionId, Action<Rectangle> shownAction);
        void RegisterForKeyboardHasHidden(QuestionID questionId, Action<Rectangle> hiddenAction);
        void RemoveNotificationsForQuestion(QuestionID questionId);
    }
}
