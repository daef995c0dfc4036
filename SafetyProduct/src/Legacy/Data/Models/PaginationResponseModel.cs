/*
 * Generic wrapper pairing a Data list of T with an IsDataUpdated flag.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SafetyProduct.Legacy.Data.Models
{
    public class PaginationResponseModel<T>
    {
        public bool IsDataUpdated { get; set; }
        public List<T> Data { get; set; }
    }
}
