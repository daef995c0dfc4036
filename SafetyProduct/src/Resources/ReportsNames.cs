/*
 * Mutable report row holding a job number, client, job, a date-time, a download-state text and a
 * working flag.
 */
using System;

namespace SafetyProduct.Resources
{
    public class ReportsNames
    {
        public string JobNumber { get; set; }
        public string Client { get; set; }
        public string Job { get; set; }
        public DateTime U01_DateTime { get; set; }
        public string DownloadState { get; set; }
        public bool IsWorking { get; set; }
    }
}
