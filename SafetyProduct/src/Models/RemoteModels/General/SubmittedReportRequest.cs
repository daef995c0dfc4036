/*
 * Query for submitted reports: page number, date range and an optional report type filter.
 */
using System;

namespace SafetyProduct.Models.RemoteModels.General
{
    public class SubmittedReportRequest
    {
        public int Page { get; set; }

        public DateTimeOffset StartDate { get; set; }

        public DateTimeOffset EndDate { get; set; }
        
        public int? TypeId { get; set; }
    }
}
