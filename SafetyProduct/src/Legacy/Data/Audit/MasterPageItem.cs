/*
 * A menu entry that holds only its title text.
 */
namespace SafetyProduct.Legacy.Data.Audit
{
    public class MasterPageItem
    {
        public string Title { get; set; }
    }
}
