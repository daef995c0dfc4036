/*
 * A marker interface with no members; MainActivity maps it to RecordAudioPermission.
 */
namespace SafetyProduct.Contracts.CustomPermissions
{
    public interface IRecordAudioPermission
    {
    }
}
