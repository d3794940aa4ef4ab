using System.Reflection;

namespace Jalronor.Sdk.Composition.Reporting;

/// <summary>
/// The chosen providers and dependency declarations of a module, kept for assembly diagnostics.
/// </summary>
public sealed record ModuleCompositionEntry
{
    /// <summary>The module name.</summary>
    public required string Name { get; init; }

    /// <summary>The names of the modules this module depends on.</summary>
    public required IReadOnlyCollection<string> DependsOn { get; init; }

    /// <summary>The host chosen for the module, if any.</summary>
    public string? Host { get; init; }

    /// <summary>The provider chosen for the module, if any.</summary>
    public string? Provider { get; init; }

    /// <summary>The assembly that carries the module's migrations, if any.</summary>
    public Assembly? Migrations { get; init; }

    /// <summary>The configuration of the module, if any.</summary>
    public object? Configuration { get; init; }
}
