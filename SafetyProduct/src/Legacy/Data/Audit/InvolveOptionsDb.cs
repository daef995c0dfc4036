/*
 * Adds no members; as its own type it maps to a separate SQLite table.
 */
namespace SafetyProduct.Legacy.Data.Audit
{
    public class InvolveOptionsDb : OptionsDbModel
    {
    }
}
