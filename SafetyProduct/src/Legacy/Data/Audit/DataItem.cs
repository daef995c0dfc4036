/*
 * Base for stored rows: a virtual long ID that subclasses override to attach key attributes.
 */
namespace SafetyProduct.Legacy.Data.Audit
{
    public abstract class DataItem
    {
        public virtual long ID { get; set; }
    }
}
