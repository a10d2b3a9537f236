namespace VelvaTo.Core.Exceptions
{
    // The namespace is imported by 005; nothing in it is used yet.
    internal static class NamespaceMarker { }
}

namespace VelvaTo.Core.Components
{
    // The namespace is imported by 004; nothing in it is used yet.
    internal static class NamespaceMarker { }
}
