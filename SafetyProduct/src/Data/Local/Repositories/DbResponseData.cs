/*
 * Generic result that pairs a payload of type T with an EDbResponseStatus. The constructor sets
 * both, and both stay writable afterwards.
 */
using SafetyProduct.Contracts.Repositories;

namespace SafetyProduct.Data.Local.Repositories
{
    public class DbResponseData<T> : IDbResponseData<T>
    {
        public DbResponseData(T data, EDbResponseStatus responseStatus)
        {
            Data = data;
            ResponseStatus = responseStatus;
        }

        public T Data { get; set; }

        public EDbResponseStatus ResponseStatus { get; set; }
    }
}
