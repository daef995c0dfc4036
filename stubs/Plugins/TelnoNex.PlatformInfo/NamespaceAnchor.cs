// Stand-in for TelnoNex.PlatformInfo: only its namespace is imported by the app; nothing is called.
namespace TelnoNex.PlatformInfo
{
    static class NamespaceAnchor { }
}
