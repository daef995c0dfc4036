/*
 * Two kinds of captured media: a photo or an audio recording.
 */
namespace SafetyProduct.Enums
{
    public enum MediaTypeEnumeration
    {
        Photo,
        Audio
    }
}
