/*
 * Carries a list of values that starts empty rather than null.
 */
using System.Collections.Generic;

namespace SafetyProduct.Legacy.Data.Audit
{
    public class ItemsPaginationRequestModel<T>
    {
        public List<T> Values { get; set; } = new List<T>();
    }
}
