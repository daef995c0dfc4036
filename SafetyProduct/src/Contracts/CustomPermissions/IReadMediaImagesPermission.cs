/*
 * A marker interface with no members; MainActivity maps it to ReadMediaImagesPermission.
 */
namespace SafetyProduct.Contracts.CustomPermissions
{
    public interface IReadMediaImagesPermission
    {
    }
}
