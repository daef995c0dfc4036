/*
 * A file record with an id, file and image URLs, a description, content text and a type string.
 */
namespace SafetyProduct.Legacy.Data.Audit
{
    public class FileApiModel
    {
        public int Id { get; set; }

        public string FileUrl { get; set; }

        public string ImageUrl { get; set; }

        public string Description { get; set; }

        public string Content { get; set; }

        public string Type { get; set; }
    }
}
