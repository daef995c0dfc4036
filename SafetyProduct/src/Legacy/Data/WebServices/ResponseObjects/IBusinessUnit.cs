/*
 * Lets any implementer expose a readable, settable integer BusinessUnitId.
 */
namespace SafetyProduct.Legacy.Data.WebServices.ResponseObjects
{
    public interface IBusinessUnit
    {
        int BusinessUnitId { get; set; }
    }
}
