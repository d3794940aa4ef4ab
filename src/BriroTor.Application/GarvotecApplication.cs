namespace BriroTor.Application;

using System.Reflection;

/// <summary>The Garvotec application layer. It references the domain and contracts.</summary>
public static class GarvotecApplication
{
    /// <summary>The assembly the application layer lives in.</summary>
    public static Assembly Assembly { get; } = typeof(GarvotecApplication).Assembly;
}
