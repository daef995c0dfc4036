/*
 * One question plus flags that say whether a next and a previous question exist.
 */
using SafetyProduct.Legacy.Data.Audit;

namespace SafetyProduct.Data.WebServices.Response_Objects
{
    public class QuestionResult
    {
        public QuestionObject Question { get; set; }

        public bool DoesNextQuestionExist { get; set; }

        public bool DoesPreviousQuestionExist { get; set; }
    }
}
