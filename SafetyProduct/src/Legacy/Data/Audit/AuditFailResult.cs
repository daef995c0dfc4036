/*
 * Records a failed audit answer and its follow-up, stored as an auto-numbered SQLite row: who it
 * is assigned to, its due and completion dates, and how it was resolved. The photo lists are
 * marked Ignore, so they live only in memory and are not read back from the table. The copy
 * constructor gives a separate object whose lists can change without touching the source.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using SQLite;

namespace SafetyProduct.Legacy.Data.Audit
{
    public class AuditFailResult : DataItem
    {
        /// <summary>
        /// AutoIncrement lets SQLite assign the ID on insert, so a new row can leave it unset.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public override long ID { get; set; }

        public int? TaskId { get; set; }
        public long QuestionID { get; set; }
        public bool IsResolved { get; set; }
        public bool IsAssignedToEmployee { get; set; }
        public string CreatedBy { get; set; }
        public string AssignedTo { get; set; }
        public int? AssignedToID { get; set; }
        public DateTime DueDate { get; set; }
        public DateTime CompletedDate { get; set; }
        public string Problem { get; set; }
        public string Resolution { get; set; }
        public string ResolvedBy { get; set; }
        public int? ResolvedByID { get; set; }

        public int? ResolvedByContractorID { get; set; }

        public int? AssignedToContractorID { get; set; }

        [Ignore]
        public List<AuditQuestionFailPhotoData> UnuploadedImageList { get; set; } = new List<AuditQuestionFailPhotoData>();

        [Ignore]
        public List<long> PhotoIDs { get; set; } = new List<long>();

        public string NewAssignedContractor { get; set; }

        public string NewResolvedContractor { get; set; }

        public AuditFailResult()
        {

        }

        /// <summary>
        /// Copies every field; the two lists become new list objects holding the same elements, so
        /// adding or removing items affects only the copy while the photo data objects stay shared.
        /// </summary>
        public AuditFailResult(AuditFailResult itemToCopy)
        {
            this.ID = itemToCopy.ID;
            this.TaskId = itemToCopy.TaskId;
            this.QuestionID = itemToCopy.QuestionID;
            this.IsResolved = itemToCopy.IsResolved;
            this.IsAssignedToEmployee = itemToCopy.IsAssignedToEmployee;
            this.CreatedBy = itemToCopy.CreatedBy;
            this.AssignedTo = itemToCopy.AssignedTo;
            this.AssignedToID = itemToCopy.AssignedToID;
            this.DueDate = itemToCopy.DueDate;
            this.CompletedDate = itemToCopy.CompletedDate;
            this.Problem = itemToCopy.Problem;
            this.Resolution = itemToCopy.Resolution;
            this.ResolvedBy = itemToCopy.ResolvedBy;
            this.ResolvedByID = itemToCopy.ResolvedByID;
            this.ResolvedByContractorID = itemToCopy.ResolvedByContractorID;
            this.AssignedToContractorID = itemToCopy.AssignedToContractorID;
            this.NewAssignedContractor = itemToCopy.NewAssignedContractor;
            this.NewResolvedContractor = itemToCopy.NewResolvedContractor;

            // A null source list becomes an empty list, so the copy never carries null lists.
            if (itemToCopy.UnuploadedImageList != null)
            {
                this.UnuploadedImageList = new List<AuditQuestionFailPhotoData>(itemToCopy.UnuploadedImageList);
            }
            else
            {
                this.UnuploadedImageList = new List<AuditQuestionFailPhotoData>();
            }

            if (itemToCopy.PhotoIDs != null)
            {
                this.PhotoIDs = new List<long>(itemToCopy.PhotoIDs);
            }
            else
            {
                this.PhotoIDs = new List<long>();
            }
            
        }

    }
}
