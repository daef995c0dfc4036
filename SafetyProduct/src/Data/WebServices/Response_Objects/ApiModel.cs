/*
 * Minimal model that carries only an integer Id.
 */
namespace SafetyProduct.Data.WebServices.Response_Objects
{
    public class ApiModel
    {
        public int Id { get; set; }
    }
}
