/*
 * Id, image URL and description of one file shown with a task.
 */
namespace SafetyProduct.Models.Tasks
{
    public class FileView
    {
        public int Id { get; set; }

        public string ImageURL { get; set; }

        public string Description { get; set; }
    }
}
