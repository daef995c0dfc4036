/*
 * Keeps audit forms in the local database in two tables: AuditFormDb rows for forms as received,
 * and SavedAuditFormDb rows for saved form instances, which are looked up by InstanceID. Each
 * public method goes through DataAccess.Instance. Private mappers convert between AuditForm and a
 * row, storing image IDs, categories and business-unit IDs as JSON strings. On reading, the
 * mappers deserialize those strings and restore each question's link back to its category. Callers
 * reach the repository through SharedInstance, and MergeSavedAuditForms also calls back through
 * it.
 */
using System.Collections.Generic;
using System.Linq;
using SafetyProduct.Legacy.Data.Audit;
using Newtonsoft.Json;

namespace SafetyProduct.Data.Repositories
{
    public class AuditFormRepository
    {
        private static AuditFormRepository _sharedInstance;
        /// <summary>
        /// The getter creates the instance the first time it is read. Assigning a different
        /// instance or null replaces it, and after null the next read builds a fresh one.
        /// </summary>
        public static AuditFormRepository SharedInstance
        {
            get
            {
                return _sharedInstance ?? (_sharedInstance = new AuditFormRepository());
            }
            set
            {
                _sharedInstance = value;
            }
        }

        /// <summary>
        /// Private, so new instances come only from the SharedInstance getter in this class.
        /// </summary>
        private AuditFormRepository()
        {
        }
        /// <summary>
        /// Gets forms from local database
        /// </summary>
        /// <returns>List of <see cref="AuditForm"/></returns>
        public List<AuditForm> GetAllForms()
        {
            // Rows are mapped first and then sorted by CreatedDate, oldest first.
            return DataAccess.Instance.GetItems<AuditFormDb>().Select(ToDomainModel).OrderBy(f => f.CreatedDate).ToList();
        }
        /// <summary>
        /// Stores forms into local database
        /// </summary>
        /// <param name="auditForms">Forms info</param>
        public void StoreForms(List<AuditForm> auditForms)
        {
            // Existing rows are not deleted first, unlike in SaveAuditForms.
            var forms = auditForms.Select(ToDatabaseModel);
            DataAccess.Instance.SaveItems(forms);
        }
        /// <summary>
        /// Stores saved forms to the database
        /// </summary>
        public void StoreSavedForms(params AuditForm[] savedAuditForms)
        {
            var forms = savedAuditForms.Select(ToSavedAuditForm);
            // Unlike StoreForms, saved-form rows are passed with InstanceID as the selector,
            // matching how GetSavedForm and the delete methods identify saved forms.
            DataAccess.Instance.SaveItems(forms, f => f.InstanceID);
        }
        /// <summary>
        /// Gets specific audit form from database
        /// </summary>
        /// <param name="id">Audit form ID</param>
        /// <returns><see cref="AuditForm"/></returns>
        public AuditForm GetForm(long id)
        {
            // Looks up by the id passed in, whereas GetSavedForm matches on InstanceID.
            var form = DataAccess.Instance.GetItem<AuditFormDb>(id);
            return ToDomainModel(form);
        }

        public AuditForm GetSavedForm(long id)
        {
            AuditForm auditForm = null;

            // Matches on InstanceID and takes the first row, so the method returns null when no
            // saved row has that instance.
            var form = DataAccess.Instance.GetItems<SavedAuditFormDb>(form => form.InstanceID == id).FirstOrDefault();
            if (form != null)
            {
                auditForm = ToDomainModel(form);
            }

            return auditForm;
        }
        /// <summary>
        /// Stores audit forms offline
        /// </summary>
        /// <param name="auditForms">List of <see cref="AuditForm"/></param>
        public void SaveAuditForms(List<AuditForm> auditForms)
        {
            // The Select is deferred: the forms are converted only when SaveItems enumerates them,
            // which happens after the old rows are deleted below.
            var forms = auditForms.Select(ToDatabaseModel);

            //flush db
            var oldForms = DataAccess.Instance.GetItems<AuditFormDb>();
            // Existing AuditFormDb rows are deleted before the new set is written, so the call
            // replaces the table's contents rather than adding to them.
            DataAccess.Instance.DeleteItems(oldForms);
            //store new
            DataAccess.Instance.SaveItems(forms);
        }
        /// <summary>
        /// Gets forms from local database
        /// </summary>
        /// <returns>List of <see cref="AuditForm"/></returns>
        public List<AuditForm> GetAllSavedForms()
        {
            // Same ordering as GetAllForms, but reads the SavedAuditFormDb table through the
            // saved-row mapper, which also calls SetAnswer.
            return DataAccess.Instance.GetItems<SavedAuditFormDb>().Select(ToDomainModel).OrderBy(f => f.CreatedDate).ToList();
        }

        public AuditForm GetOneSavedFormsState()
        {
            // The IsThisFormIsUnsaved filter runs on raw rows before mapping, so only matching
            // rows are deserialized; the oldest by CreatedDate is returned, or null when none
            // match.
            return DataAccess.Instance.GetItems<SavedAuditFormDb>().Where(form => form.IsThisFormIsUnsaved).
                Select(ToDomainModel).OrderBy(f => f.CreatedDate).FirstOrDefault();
        }
        /// <summary>
        /// Deletes saved forms from local database
        /// </summary>
        /// <param name="auditForm">Audit form</param>
        public void DeleteSavedAudition(AuditForm auditForm)
        {
            // Only InstanceID is set on the object handed to DeleteItem; every other field stays
            // at its default.
            DataAccess.Instance.DeleteItem(new SavedAuditFormDb { InstanceID = auditForm.InstanceID });
        }
        /// <summary>
        /// Deletes temporary saved forms from local database
        /// </summary>
        public void DeleteTemporarySavedAudits()
        {
            // Only rows flagged IsTempInstanceID are selected; other saved forms are left alone.
            var oldForms = DataAccess.Instance.GetItems<SavedAuditFormDb>().Where(formOld => formOld.IsTempInstanceID);
            DataAccess.Instance.DeleteItems(oldForms);
        }

        public void ClearSavedAuditionSaveState()
        {
            // Selects every saved row flagged IsThisFormIsUnsaved, the same flag that
            // GetOneSavedFormsState reads.
            var oldForms = DataAccess.Instance.GetItems<SavedAuditFormDb>().Where(form => form.IsThisFormIsUnsaved);
            DataAccess.Instance.DeleteItems(oldForms);
        }

        public void MergeSavedAuditForms(List<AuditForm> savedAuditForms, bool isFullForms = true, AuditForm oneSaveStateForm = null)
        {
            // A null list turns the whole call into a no-op, including the oneSaveStateForm step.
            if (savedAuditForms == null)
            {
                return;
            }

            // This Select is deferred. The All check below re-runs ToSavedAuditForm, JSON
            // serialization included, for every new form on each stored row it tests, and
            // SaveItems converts the forms once more.
            var toBeAddedForms = savedAuditForms.Select(ToSavedAuditForm);
            // Stored rows whose InstanceID is missing from the new list are deleted. For example,
            // stored {1, 2, 3} and new {2, 4} delete 1 and 3. An empty list makes All true for
            // every row, so all saved rows are deleted.
            var toBeDeletedForms = DataAccess.Instance.GetItems<SavedAuditFormDb>().Where(formOld =>
                (toBeAddedForms.All(newForm => newForm.InstanceID != formOld.InstanceID)));
            DataAccess.Instance.DeleteItems(toBeDeletedForms);
            // With isFullForms false, the call only prunes and does not write the incoming forms;
            // with true, forms 2 and 4 from the example are saved.
            if (isFullForms)
            {
                DataAccess.Instance.SaveItems(toBeAddedForms);
            }

            if (oneSaveStateForm != null)
            {
                // This runs after the save above, so unsaved-state rows just written are cleared
                // too, and oneSaveStateForm is then stored on its own. These calls go through
                // SharedInstance, which is this object unless the setter has replaced it.
                SharedInstance.ClearSavedAuditionSaveState();
                SharedInstance.StoreSavedForms(oneSaveStateForm);
            }
        }

        /// <summary>
        /// Maps audit form to database model
        /// </summary>
        /// <param name="auditForm">Audit form</param>
        /// <returns><see cref="AuditFormDb"/></returns>
        private AuditFormDb ToDatabaseModel(AuditForm auditForm)
        {
            // Null lists are written as empty JSON arrays, for example a null ImageIDs becomes
            // "[]", so reading back gives empty lists rather than null.
            string listImageIDs = JsonConvert.SerializeObject(auditForm.ImageIDs ?? new List<long>());
            string listCategories = JsonConvert.SerializeObject(auditForm.Categories ?? new List<AuditCategory>());
            string assignedBusinessUnitsIdsList = JsonConvert.SerializeObject(auditForm.AssignedBusinessUnits ?? new List<int>());

            return new AuditFormDb
            {
                ID = auditForm.ID,
                InstanceID = auditForm.InstanceID,
                AuditFormTypeId = auditForm.AuditFormTypeId,
                AssetId = auditForm.AssetId,
                AssetCategoryId = auditForm.AssetCategoryId,
                UserID = auditForm.UserID,
                Name = auditForm.Name,
                Description = auditForm.Description,
                GPS = auditForm.GPS,
                IsComplete = auditForm.IsComplete,
                Notes = auditForm.Notes,
                Location = auditForm.Location,
                TrackingID = auditForm.TrackingID,
                FacilityID = auditForm.FacilityID,
                FacilityLocationID = auditForm.FacilityLocationID,
                CreatedDate = auditForm.CreatedDate,
                ImageIDs = listImageIDs,
                Categories = listCategories,
                IsThisFormIsUnsaved = auditForm.IsThisFormIsUnsaved,
                IsFavorite = auditForm.IsFavorite,
                ActiveFormId = auditForm.ActiveFormId,
                AssignedBusinessUnitsIdsList = assignedBusinessUnitsIdsList,
                FacilitiesLocationId = auditForm.FacilitiesLocationId,
                DefaultFacilityId = auditForm.DefaultFacilityId,
                Outbound = auditForm.Outbound
            };
        }
        /// <summary>
        /// Maps audit form database model to domain model
        /// </summary>
        /// <param name="auditFormDb">Audit form database model <see cref="AuditFormDb"/></param>
        /// <returns><see cref="AuditForm"/></returns>
        private AuditForm ToDomainModel(AuditFormDb auditFormDb)
        {
            List<long> listImageIDs = null;
            // ImageIDs is deserialized only when a string is stored; otherwise it stays null.
            if (auditFormDb?.ImageIDs != null)
            {
                listImageIDs = JsonConvert.DeserializeObject<List<long>>(auditFormDb.ImageIDs);
            }
           
            // Categories is deserialized without a null check, and the loop below iterates the
            // result; rows written by ToDatabaseModel always hold at least an empty array.
            List<AuditCategory> listAuditCategories = JsonConvert.DeserializeObject<List<AuditCategory>>(auditFormDb.Categories);
            List<int> assignedBusinessUnits = JsonConvert.DeserializeObject<List<int>>(auditFormDb.AssignedBusinessUnitsIdsList);

            var auditForm = new AuditForm
            {
                ID = auditFormDb.ID,
                AuditFormTypeId = auditFormDb.AuditFormTypeId,
                AssetId = auditFormDb.AssetId,
                AssetCategoryId = auditFormDb.AssetCategoryId,
                InstanceID = auditFormDb.InstanceID,
                UserID = auditFormDb.UserID,
                Name = auditFormDb.Name,
                Description = auditFormDb.Description,
                GPS = auditFormDb.GPS,
                IsComplete = auditFormDb.IsComplete,
                Notes = auditFormDb.Notes,
                Location = auditFormDb.Location,
                TrackingID = auditFormDb.TrackingID,
                FacilityID = auditFormDb.FacilityID,
                FacilityLocationID = auditFormDb.FacilityLocationID,
                CreatedDate = auditFormDb.CreatedDate,
                ImageIDs = listImageIDs,
                Categories = listAuditCategories,
                IsThisFormIsUnsaved = auditFormDb.IsThisFormIsUnsaved,
                IsFavorite = auditFormDb.IsFavorite,
                ActiveFormId = auditFormDb.ActiveFormId,
                AssignedBusinessUnits = assignedBusinessUnits,
                FacilitiesLocationId = auditFormDb.FacilitiesLocationId,
                DefaultFacilityId = auditFormDb.DefaultFacilityId,
                Outbound = auditFormDb.Outbound
            };

            //set referenes
            foreach (var category in listAuditCategories)
            {
                // The JSON holds no link from a question to its category, so each question's
                // Category is set to the freshly deserialized parent object.
                foreach (AuditQuestion question in category.Questions)
                {
                    question.Category = category;
                }
            }

            return auditForm;
        }

        
        /// <summary>
        /// Differs from the AuditFormDb mapper: it reads AssetCatogoryId, maps IsTempInstanceID,
        /// tolerates null Categories and calls SetAnswer. IsFavorite, AssignedBusinessUnits,
        /// DefaultFacilityId and Outbound stay at their defaults, and ToSavedAuditForm does not
        /// write them either.
        /// </summary>
        private AuditForm ToDomainModel(SavedAuditFormDb auditFormDb)
        {
            //deserialize properties

            List<long> listImageIDs = null;
            if (auditFormDb?.ImageIDs != null)
            {
                listImageIDs = JsonConvert.DeserializeObject<List<long>>(auditFormDb.ImageIDs);
            }

            List<AuditCategory> listAuditCategories = JsonConvert.DeserializeObject<List<AuditCategory>>(auditFormDb.Categories);

            var auditForm = new AuditForm
            {
                ID = auditFormDb.ID,
                AssetCategoryId = auditFormDb.AssetCatogoryId,
                AuditFormTypeId = auditFormDb.AuditFormTypeId,
                AssetId = auditFormDb.AssetId,
                InstanceID = auditFormDb.InstanceID,
                UserID = auditFormDb.UserID,
                Name = auditFormDb.Name,
                Description = auditFormDb.Description,
                GPS = auditFormDb.GPS,
                IsComplete = auditFormDb.IsComplete,
                Notes = auditFormDb.Notes,
                Location = auditFormDb.Location,
                TrackingID = auditFormDb.TrackingID,
                FacilityID = auditFormDb.FacilityID,
                FacilityLocationID = auditFormDb.FacilityLocationID,
                CreatedDate = auditFormDb.CreatedDate,
                ImageIDs = listImageIDs,
                Categories = listAuditCategories,
                IsTempInstanceID = auditFormDb.IsTempInstanceID,
                IsThisFormIsUnsaved = auditFormDb.IsThisFormIsUnsaved,
                ActiveFormId = auditFormDb.ActiveFormId,
                FacilitiesLocationId = auditFormDb.FacilitiesLocationId
            };

            //set referenes
            if (listAuditCategories != null)
            {
                foreach (var category in listAuditCategories)
                {
                    foreach (AuditQuestion question in category.Questions)
                    {
                        question.Category = category;
                        // Category is assigned before SetAnswer runs on each question.
                        question.SetAnswer();
                    }
                }
            }


            return auditForm;
        }
        /// <summary>
        /// Mapping audit form to ready to save  to server node
        /// </summary>
        /// <param name="auditForm">Audit form</param>
        /// <returns></returns>
        private SavedAuditFormDb ToSavedAuditForm(AuditForm auditForm)
        {
            // ImageIDs and Categories are serialized as given, without the empty-list fallback of
            // ToDatabaseModel. Json.NET writes a null list as "null", which reads back as null, so
            // the saved-row mapper checks Categories for null.
            return new SavedAuditFormDb
            {
                ID = auditForm.ID,
                InstanceID = auditForm.InstanceID,
                AuditFormTypeId = auditForm.AuditFormTypeId,
                AssetId = auditForm.AssetId,
                AssetCatogoryId = auditForm.AssetCategoryId,
                UserID = auditForm.UserID,
                Name = auditForm.Name,
                Description = auditForm.Description,
                GPS = auditForm.GPS,
                IsComplete = auditForm.IsComplete,
                Notes = auditForm.Notes,
                Location = auditForm.Location,
                TrackingID = auditForm.TrackingID,
                FacilityID = auditForm.FacilityID,
                FacilityLocationID = auditForm.FacilityLocationID,
                CreatedDate = auditForm.CreatedDate,
                ImageIDs = JsonConvert.SerializeObject(auditForm.ImageIDs),
                Categories = JsonConvert.SerializeObject(auditForm.Categories),
                IsTempInstanceID = auditForm.IsTempInstanceID,
                IsThisFormIsUnsaved = auditForm.IsThisFormIsUnsaved,
                ActiveFormId = auditForm.ActiveFormId,
                FacilitiesLocationId = auditForm.FacilitiesLocationId
            };
        }
        /// <summary>
        /// Remove all saved audits
        /// </summary>
        public void FlushSavedForms()
        {
            // Acts on the SavedAuditFormDb table as a whole rather than on selected rows.
            DataAccess.Instance.DeleteTable<SavedAuditFormDb>();
        }
        /// <summary>
        /// Deletes all new forms from db
        /// </summary>
        public void FlushNewForms()
        {
            // Same as FlushSavedForms, but for the AuditFormDb table that GetAllForms and GetForm
            // read.
            DataAccess.Instance.DeleteTable<AuditFormDb>();
        }
    }
}
