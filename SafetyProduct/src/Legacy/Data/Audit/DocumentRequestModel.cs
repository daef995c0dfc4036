/*
 * Query for a page of documents: the only constructor requires a language id, while page, sort
 * order, search text and tag ids are optional.
 */
using System.Collections.Generic;

namespace SafetyProduct.Legacy.Data.Audit
{
    public class DocumentRequestModel
    {
        public DocumentRequestModel(int languageId)
        {
            LanguageId = languageId;
        }

        public int LanguageId { get; set; }

        public int Page { get; set; }

        public bool? IsSortByDesc { get; set; }

        public string SearchText { get; set; }

        public List<int> TagIds { get; set; }
    }
}
