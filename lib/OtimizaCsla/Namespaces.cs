namespace OtimizaCsla.Security
{
    /// <summary>
    /// Empty; its only effect is that the namespace exists in this assembly.
    /// </summary>
    internal static class NamespaceSecurity { }
}

namespace OtimizaCsla.CslaExtensions
{
    internal static class NamespaceCslaExtensions { }
}
