/*
 * Tracks one image upload: its ID, its file name and whether it is uploading.
 */
namespace SafetyProduct.Legacy.Data.Models
{
    public class UploadModel
    {
        public bool IsUploading { get; set; }
        public int ImageID { get; set; }
        public string FileName { get; set; }
    }
}
