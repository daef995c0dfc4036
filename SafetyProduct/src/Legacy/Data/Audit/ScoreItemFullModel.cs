/*
 * Holds a score answer for one question together with its failure follow-up: problem, resolution,
 * dates, assignees and photos. It can be copied field by field, and its follow-up fields can all
 * be cleared while the question and score ids are kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SafetyProduct.Legacy.Data.Audit
{
    public class ScoreItemFullModel
    {
        public ScoreItemFullModel()
        {
        }

        /// <summary>
        /// Scalar values are copied. Each list is copied into a new list, so adding or removing in
        /// one model leaves the other alone, though the elements themselves are shared. A null list
        /// stays null, UnuploadedImageList included, overriding its empty default. A null
        /// itemToCopy throws.
        /// </summary>
        public ScoreItemFullModel(ScoreItemFullModel itemToCopy)
        {
            QuestionID = itemToCopy.QuestionID;
            ScoreId = itemToCopy.ScoreId;
            Problem = itemToCopy.Problem;
            StringResponse = itemToCopy.StringResponse;
            Resolution = itemToCopy.Resolution;
            IsResolved = itemToCopy.IsResolved;
            DueDate = itemToCopy.DueDate;
            CompletedDate = itemToCopy.CompletedDate;
            AssignedToId = itemToCopy.AssignedToId;
            AssignedToContractorId = itemToCopy.AssignedToContractorId;
            ResolvedById = itemToCopy.ResolvedById;
            ResolvedByContractorId = itemToCopy.ResolvedByContractorId;
            ImageIds = itemToCopy.ImageIds?.ToList();
            Images = itemToCopy.Images?.ToList();
            UnuploadedImageList = itemToCopy.UnuploadedImageList?.ToList();
        }

        public long QuestionID { get; set; }

        public int? ScoreId { get; set; }

        public string Problem { get; set; }

        public string StringResponse { get; set; }

        public string Resolution { get; set; }

        public bool? IsResolved { get; set; }

        public DateTime? DueDate { get; set; }

        public DateTime? CompletedDate { get; set; }

        public int? AssignedToId { get; set; }

        public int? AssignedToContractorId { get; set; }

        public int? ResolvedById { get; set; }

        public int? ResolvedByContractorId { get; set; }

        public List<long> ImageIds { get; set; }

        public List<FileApiModel> Images { get; set; }

        public List<AuditQuestionFailPhotoData> UnuploadedImageList { get; set; } = new List<AuditQuestionFailPhotoData>();

        /// <summary>
        /// Sets every follow-up field to null and each list to a new empty list; QuestionID and
        /// ScoreId keep their values.
        /// </summary>
        public void ClearScoreModelIfBestScore()
        {
            Problem = null;
            StringResponse = null;
            Resolution = null;
            IsResolved = null;
            DueDate = null;
            CompletedDate = null;
            AssignedToId = null;
            AssignedToContractorId = null;
            ResolvedById = null;
            ResolvedByContractorId = null;
            ImageIds = new List<long>();
            Images = new List<FileApiModel>();
            UnuploadedImageList = new List<AuditQuestionFailPhotoData>();
        }
    }
}
