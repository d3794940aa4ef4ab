using System.Reflection;

namespace BriroTor.Infrastructure;

/// <summary>Handle for the infrastructure assembly, used for embedded resources.</summary>
public static class GarvotecInfrastructure
{
    /// <summary>
    /// Resolved once at type initialization; every resource lookup shares this instance.
    /// </summary>
    public static Assembly Assembly { get; } = typeof(GarvotecInfrastructure).Assembly;
}
