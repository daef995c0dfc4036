// Stand-in for IsoNames: only its namespace is imported by the app; nothing is called.
namespace IsoNames
{
    static class NamespaceAnchor { }
}
