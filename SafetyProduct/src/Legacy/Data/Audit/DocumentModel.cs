/*
 * A document entry: id, name, description, tags held as one string, and a pinned flag.
 */
namespace SafetyProduct.Legacy.Data.Audit
{
    public class DocumentModel
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string Tags { get; set; }

        public bool IsPinned { get; set; }
    }
}
