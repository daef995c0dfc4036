/*
 * A user's credential files as storage details: one photo plus separate lists of images and
 * documents.
 */
using System.Collections.Generic;
using SafetyProduct.Models.Certifications;

namespace SafetyProduct.Data.WebServices.Response_Objects
{
    public class UserCredentialFilesModel
    {
        public StorageDetailsModel UserPhoto { get; set; }

        public List<StorageDetailsModel> Images { get; set; }

        public List<StorageDetailsModel> Documents { get; set; }
    }
}
