namespace Jalronor.Sdk.Composition.Modules;

/// <summary>
/// Makes every module added through a provider's composition depend on its host, and the host name
/// is never listed twice.
/// </summary>
internal sealed class HostedModule : ModuleDecorator
{
    /// <summary>
    /// Gets the host whose providers this module was written against, whatever else it depends on.
    /// </summary>
    public required string HostName { get; init; }

    /// <inheritdoc/>
    public override IReadOnlyCollection<string> DependsOn
        => this.Inner.DependsOn.Contains(this.HostName)
            ? this.Inner.DependsOn
            : [.. this.Inner.DependsOn, this.HostName];
}
