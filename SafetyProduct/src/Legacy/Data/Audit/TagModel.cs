/*
 * Plain holder pairing an integer Id with a Name string.
 */
namespace SafetyProduct.Legacy.Data.Audit
{
    public class TagModel
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
