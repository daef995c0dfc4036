/*
 * Extends the base summary with the incident's facility, description, investigation lines,
 * preventative actions, images, location and type.
 */
using System;
using System.Collections.Generic;

namespace SafetyProduct.Models.RemoteModels.General
{
    public class ReportSummaryModel: BaseReportSummaryModel
    {
        public string FacilityName { get; set; }

        public string IncidentActivityDescription { get; set; }

        public List<string> InvestigationSummary { get; set; }

        public List<PreventativeActionModel> PreventativeActions { get; set; }

        public List<ImageViewModel> Images { get; set; }

        /// <summary>
        /// Non-nullable, unlike the inherited SummaryDate, so a missing value stays the default
        /// DateTimeOffset.
        /// </summary>
        public DateTimeOffset IncidentDate { get; set; }

        public string LocationDetails { get; set; }

        public int IncidentTypeId { get; set; }

        public string ObservationType { get; set; }

    }
}
