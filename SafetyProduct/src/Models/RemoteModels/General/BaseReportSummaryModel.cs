/*
 * Common fields of a report summary: language, incident id and an optional summary date.
 */
using System;

namespace SafetyProduct.Models.RemoteModels.General
{
    public class BaseReportSummaryModel
    {
        public int LanguageId { get; set; }

        public int IncidentId { get; set; }

        public DateTimeOffset? SummaryDate { get; set; }
    }
}
