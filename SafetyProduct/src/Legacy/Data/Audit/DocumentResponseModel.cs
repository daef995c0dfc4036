/*
 * A list of documents together with a total record count.
 */
using System.Collections.Generic;

namespace SafetyProduct.Legacy.Data.Audit
{
    public class DocumentResponseModel
    {
        public int TotalRecords { get; set; }

        public List<DocumentModel> Documents { get; set; }
    }
}
