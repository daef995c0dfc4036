/*
 * Outcome of a service call: a code plus an optional title and error message, where success means
 * exactly EResponseCode.Ok. With one string argument the first constructor runs and the string
 * becomes ErrorMessage; with two strings, the first becomes the title.
 */
namespace SafetyProduct
{
    public class Response : IResponse
    {
        public bool IsSuccess
        {
            get
            {
                return Code == EResponseCode.Ok;
            }
        }

        public string ErrorMessage { get; set; }
        public EResponseCode Code { get; set; }

        public Response(EResponseCode code, string message = null)
        {
            ErrorMessage = message;
            Code = code;
        }
        public Response(EResponseCode code, string titleMessage, string message = null)
        {
            ErrorMessage = message;
            TitleMessage = titleMessage;
            Code = code;
        }

        public string TitleMessage { get; set; }
    }
}
