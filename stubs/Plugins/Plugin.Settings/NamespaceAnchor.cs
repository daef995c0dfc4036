// Stand-in for Plugin.Settings: only its namespace is imported by the app; nothing is called.
namespace Plugin.Settings
{
    static class NamespaceAnchor { }
}
