namespace Jalronor.Sdk.Composition.Reporting;

/// <summary>
/// The composition of the modules, kept for diagnostics.
/// </summary>
public sealed record ModuleCompositionReport
{
    /// <summary>
    /// The modules.
    /// </summary>
    public required IReadOnlyList<ModuleCompositionEntry> Modules { get; init; }
}
