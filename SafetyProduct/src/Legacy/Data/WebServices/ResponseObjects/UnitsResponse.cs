/*
 * Unit entry from the API; all its members come from NameApiModel.
 */
using SafetyProduct.Models.UserSettings;

namespace SafetyProduct.Legacy.Data.WebServices.ResponseObjects
{
    public class UnitsResponse: NameApiModel
    {
    }
}
