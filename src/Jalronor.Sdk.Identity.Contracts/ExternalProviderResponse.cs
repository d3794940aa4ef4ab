namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>
/// Public browser chooser data for one configured external issuer.
/// </summary>
/// <param name="Name">Provider path segment.</param>
/// <param name="Label">Display label from configuration.</param>
/// <param name="Icon">Optional relative Starter-owned icon path.</param>
public sealed record ExternalProviderResponse
{
    /// <summary>
    /// Provider path segment.
    /// </summary>
    public required string Name { get; init; }

    /// <summary>
    /// Display label from configuration.
    /// </summary>
    public required string Label { get; init; }

    /// <summary>
    /// Optional relative Starter-owned icon path.
    /// </summary>
    public string? Icon { get; init; }
}
