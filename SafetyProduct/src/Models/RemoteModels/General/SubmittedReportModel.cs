/*
 * One row in a list of submitted reports. It holds display fields and a command the list binds to
 * select that report.
 */
using System;
using System.Windows.Input;

namespace SafetyProduct.Models.RemoteModels.General
{
    public class SubmittedReportModel
    {
        public int Id { get; set; }

        public DateTimeOffset ReportDate { get; set; }
        
        public string ReportType { get; set; }

        public string Classification { get; set; }

        public string Facility { get; set; }

        public string Location { get; set; }

        public string Description { get; set; }

        public ICommand SelectMyReportCommand { get; set; }

    }
}
