/*
 * A list of integers together with a separate total-record count.
 */
using System.Collections.Generic;

namespace SafetyProduct.Data.WebServices.Response_Objects
{
    public class IntArrayModel
    {
        public int TotalRecords { get; set; }

        public List<int> Values { get; set; }
    }
}
