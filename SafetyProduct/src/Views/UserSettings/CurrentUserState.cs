/*
 * Keeps one in-progress statement report in a local table of saved-state rows and mirrors the
 * restored values into the shared ReportData singleton. Saving deletes every saved-state row
 * before writing the new one, so the table holds at most the latest report. Reading takes the
 * first row, copies its scalar fields and JSON-encoded lists into ReportData, then converts the
 * row to a StatementData. Clearing deletes the rows and resets the same ReportData fields. Audit
 * form state goes through AuditFormRepository, and drafts are converted by DraftDataAdapter.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SafetyProduct.Data.Local.OfflineQueue;
using SafetyProduct.Data.Repositories;
using SafetyProduct.Legacy.Adapters;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Models;
using SafetyProduct.ViewModels;
using SafetyProduct.Enums;
using System.Linq;

namespace SafetyProduct.Views.UserSettings
{
    public class CurrentUserState : ICurrentUserState
    {
        #region Interface Methods

        /// <summary>
        /// Deleting all existing rows first keeps a single saved report; reportType is stored with
        /// the row so CurredtSavedReportType can read it back later.
        /// </summary>
        public void SaveCurrentReport(StatementData currentReportState, int reportType)
        {
            var savedData = DataAccess.Instance.GetItems<StatementSavedStateDataDb>();

            DataAccess.Instance.DeleteItems(savedData);

            DataAccess.Instance.SaveItem(currentReportState.ToSavedStateDatabaseModel(reportType));
        }

        public void ClearCurrentReportState()
        {
            var savedData = DataAccess.Instance.GetItems<StatementSavedStateDataDb>();

            DataAccess.Instance.DeleteItems(savedData);

            // Resets the ReportData fields that the CurrentReportState getter restores, so
            // attachments and selections from the cleared report do not carry into the next one.
            ReportData.SharedInstance.AudioRecordingFilepath = string.Empty;
            ReportData.SharedInstance.AudioRecordingBase64 = string.Empty;
            ReportData.SharedInstance.AudioRecordingType = string.Empty;
            ReportData.SharedInstance.SelectedFacilityId = 0;
            ReportData.SharedInstance.FacilitiesLocationId = 0;
            ReportData.SharedInstance.PhotoURLs = new List<PhotoData>();
            ReportData.SharedInstance.CAPAPhotoURLs = new List<PhotoData>();
            ReportData.SharedInstance.ThirdPartyCitationURLs = new List<PhotoData>();
            ReportData.SharedInstance.EmployeeCitationURLs = new List<PhotoData>();
            ReportData.SharedInstance.SelectedInjuryAreas = new List<InjuryArea>();
            ReportData.SharedInstance.CurrentReportType = ReportTypeEnumeration.None;

            // CurrentStatementData may be null here; the vehicle lists are reset only when it
            // exists.
            if(ReportData.SharedInstance.CurrentStatementData != null)
            {
                ReportData.SharedInstance.CurrentStatementData.VehicleDataList = new List<MotorVehicleStatementDataModel>();
                ReportData.SharedInstance.CurrentStatementData.CurrentVehicleData = new MotorVehicleStatementDataModel();
            }
        }

        public StatementData CurrentReportState
        {
            get
            {
                // The null-conditional covers GetItems returning null; only the first row is used
                // even if more exist.
                var data = DataAccess.Instance.GetItems<StatementSavedStateDataDb>()?.FirstOrDefault();

                if (data != null)
                {

                    // Each read of this getter overwrites these shared ReportData fields as a side
                    // effect, not just returns a value.
                    ReportData.SharedInstance.AudioRecordingFilepath = data.AudioRecordingFilepath;
                    ReportData.SharedInstance.AudioRecordingBase64 = data.AudioRecordingBase64;
                    ReportData.SharedInstance.AudioRecordingType  = data.AudioType;
                    ReportData.SharedInstance.SelectedFacilityId = data.SelectedFacilityId;
                    ReportData.SharedInstance.FacilitiesLocationId = data.FacilitiesLocationId;
                    ReportData.SharedInstance.ReportDraftId = data.ReportDraftId;

                    // Empty, "null" and "[]" strings are skipped, so in those cases ReportData
                    // keeps whatever list it already held instead of being set from the stored
                    // text; the same check guards each list below.
                    if(!string.IsNullOrEmpty(data.PhotoURLs) && data.PhotoURLs != "null" && data.PhotoURLs != "[]")
                    {
                        ReportData.SharedInstance.PhotoURLs = JsonConvert.DeserializeObject<List<PhotoData>>(data.PhotoURLs);
                    }

                    if (!string.IsNullOrEmpty(data.CAPAPhotoURLs) && data.CAPAPhotoURLs != "null" && data.CAPAPhotoURLs != "[]")
                    {
                        ReportData.SharedInstance.CAPAPhotoURLs = JsonConvert.DeserializeObject<List<PhotoData>>(data.CAPAPhotoURLs);
                    }

                    if (!string.IsNullOrEmpty(data.EmployeeCitationURLs) && data.EmployeeCitationURLs != "null" && data.EmployeeCitationURLs != "[]")
                    {
                        ReportData.SharedInstance.EmployeeCitationURLs = JsonConvert.DeserializeObject<List<PhotoData>>(data.EmployeeCitationURLs);
                    }

                    if (!string.IsNullOrEmpty(data.ThirdPartyCitationURLs) && data.ThirdPartyCitationURLs != "null" && data.ThirdPartyCitationURLs != "[]")
                    {
                        ReportData.SharedInstance.ThirdPartyCitationURLs = JsonConvert.DeserializeObject<List<PhotoData>>(data.ThirdPartyCitationURLs);
                    }

                    if (!string.IsNullOrEmpty(data.SelectedInjuryAreas) && data.SelectedInjuryAreas != "null" && data.SelectedInjuryAreas != "[]")
                    {
                        ReportData.SharedInstance.SelectedInjuryAreas = JsonConvert.DeserializeObject<List<InjuryArea>>(data.SelectedInjuryAreas);
                    }

                    return data?.ToStatementDataModel();
                }
                return null;

            }
            // The argument CurredtSavedReportType is evaluated before SaveCurrentReport deletes
            // the rows, so the new row keeps the type of the row it replaces, or 1 when none
            // exists.
            set { SaveCurrentReport(value, CurredtSavedReportType); }
        }

        /// <summary>
        /// Held only in memory on this instance; nothing in this class persists it.
        /// </summary>
        public AuditForm CurrentAuditForm
        {
            get; set;
        }

        public AuditViewModel CurrentAuditFormViewModel
        {
            get; set;
        }

        /// <summary>
        /// Each read queries the repository again rather than caching the form.
        /// </summary>
        public AuditForm IncompleteSavedForms 
        {
            get { return AuditFormRepository.SharedInstance.GetOneSavedFormsState(); } 
        }

        public int CurredtSavedReportType
        {
            get
            {
                try
                {
                    // With an empty table FirstOrDefault yields null and reading CurrentReportType
                    // throws; the catch turns that, and any other failure, into the default type
                    // 1.
                    return DataAccess.Instance.GetItems<StatementSavedStateDataDb>().FirstOrDefault().CurrentReportType;
                }
                catch
                {
                    return 1;
                }
            }
        }

        public void ClearSavedAudit()
        {
            // Clears both the stored audit state and the in-memory reference, so neither source
            // can restore the old audit.
            AuditFormRepository.SharedInstance.ClearSavedAuditionSaveState();
            ReportData.SharedInstance.SavedAuditForm = null;
        }

        public StatementData GetDraftedCurrentReportState(ReportDraftViewModel model)
        {
            StatementData statementData = null;
            try
            {
                // If the conversion throws, the assignment never completes and statementData is
                // still null, so callers get null for any draft that fails to convert.
                statementData = DraftDataAdapter.ConvertDraftJsonToStatementData(model);
                return statementData;
            }
            catch (Exception)
            {
                return statementData;
            }
        }

        #endregion
    }
}
