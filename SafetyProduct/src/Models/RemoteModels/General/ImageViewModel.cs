/*
 * Pairs an image URL with its description for report summaries.
 */
namespace SafetyProduct.Models.RemoteModels.General
{
    public class ImageViewModel
    {
        public string ImageUrl { get; set; }

        public string Description { get; set; }
    }
}
