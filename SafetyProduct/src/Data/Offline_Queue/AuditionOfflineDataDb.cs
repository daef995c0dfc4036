/*
 * Stores one audit submission held in the offline queue as a SQLite row with an auto-incremented
 * ID, keeping questions, results and the form as strings.
 */
using System;
using SafetyProduct.Legacy.Data.Audit;
using SQLite;

namespace SafetyProduct.Data.Offline_Queue
{
    public class AuditionOfflineDataDb : DataItem
    {
        [PrimaryKey, AutoIncrement] public override long ID { get; set; }
        /// <summary>
        /// Settable only within this assembly.
        /// </summary>
        public DateTime SubmissionDate { get; internal set; }
        public DateTime CreatedDate { get; set; }
        public int UnsuccessCounter { get; set; }

        public bool IsCompleted { get; set; }
        public long ActiveFormId { get; set; }
        public string AuditQuestionsList { get; set; }
        public string FailResultsList { get; set; }
        public string ScoreResultsList { get; set; }
        public string AuditForm { get; set; }
        public long InstanceID { get; set; }
    }
}
