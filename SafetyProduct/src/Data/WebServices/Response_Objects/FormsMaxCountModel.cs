/*
 * Holds the number of opened forms and the maximum number allowed.
 */
namespace SafetyProduct.Data.WebServices.Response_Objects
{
    public class FormsMaxCountModel
    {
        public int OpenedFormsCount { get; set; }

        public int MaxOpenedForms { get; set; }
    }
}
