/*
 * Describes a question by id, type, order, text, answer keys, available answers, additional
 * questions and special kind. ExecuteOnAnswer, an action on a page, is skipped in JSON and is lost
 * in a round trip.
 */
using System;
using Newtonsoft.Json;
using SafetyProduct.Enums;
using Xamarin.Forms;

namespace SafetyProduct.Legacy.Data.Audit
{
    public class QuestionObject
    {
        public QuestionID QId { get; set; }

        public QuestionType QType { get; set; }

        public int Qorder { get; set; }

        public string QuestionText { get; set; }

        public string[] AnswerKeys { get; set; }

        public string[] AvailableAnswers { get; set; }

        public string[] AdditionalQuestions { get; set; }

        public SpecialQuestionType SpecialQuestionType { get; set; }

        [JsonIgnore]
        public Action<Page> ExecuteOnAnswer { get; set; }
    }
}
