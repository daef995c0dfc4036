/*
 * Image file names; here only the profile picture placeholder.
 */
namespace SafetyProduct.Resources
{
    public static class ImageResources
    {
        public const string ProfilePicturePlaceholder = "profile_placeholder.png";
    }
}
