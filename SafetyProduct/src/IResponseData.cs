/*
 * A response outcome that also carries a settable, typed data payload.
 */
namespace SafetyProduct
{
    public interface IResponseData<T> : IResponse
    {
        T Data { get; set; }
    }
}
