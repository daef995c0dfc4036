/*
 * A marker interface with no members; MainActivity maps it to MediaLocationPermission.
 */
namespace SafetyProduct.Contracts.CustomPermissions
{
    public interface IMediaLocationPermission
    {
    }
}
