/*
 * Adds a typed Data payload to Response. The constructors mirror the base ones, and those taking
 * no data leave Data at default(T), so error results carry no payload.
 */
namespace SafetyProduct
{
    public class ResponseData<T> : Response, IResponseData<T>
    {
        public T Data { get; set; }

        public ResponseData(T data, EResponseCode code, string message = null)
            : base(code, message)
        {
            Data = data;
        }
        public ResponseData(EResponseCode code, string message = null)
            : base(code, message)
        {
        }
        public ResponseData(EResponseCode code, string titleMessage, string message = null)
            : base(code, titleMessage, message)
        {
        }
    }
}
