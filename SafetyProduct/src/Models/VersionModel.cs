namespace SafetyProduct.Models
{
    public class VersionModel
    {
    }
}
