/*
 * One page of results of any type plus the total count.
 */
using System.Collections.Generic;

namespace SafetyProduct.Models.RemoteModels.General
{
    public class PageResult<T>
    {
        public int TotalRecords { get; set; }
        public List<T> Values { get; set; }
    }
}
