namespace SecurityLibrary
{
    /// <summary>
    /// An empty type whose only role is to declare the SecurityLibrary namespace.
    /// </summary>
    internal static class NamespaceSecurityLibrary { }
}
