/*
 * Saved report draft stored as a SQLite row through DataItem, with the draft content kept as a raw
 * string in DraftData.
 */
using System;
using System.Windows.Input;
using Newtonsoft.Json;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Legacy.Data.Models;
using SQLite;

namespace SafetyProduct.Models
{
    public class ReportDraftViewModel : DataItem
    {
        public string ReportTypeId { get; set; }
        public string DraftData { get; set; }
        public DateTime CreatedDate { get; set; }

        /// <summary>
        /// The parsed draft and both commands are left out of the table and of JSON, so of the
        /// fields here only the type id, raw data and creation date are saved.
        /// </summary>
        [Ignore, JsonIgnore]
        public DraftDataClass ParsedDraftInfo { get; set; }

        [Ignore, JsonIgnore]
        public ICommand SelectDraftCommand { get; set; }

        [Ignore, JsonIgnore]
        public ICommand DeleteDraftCommand { get; set; }
    }
}
