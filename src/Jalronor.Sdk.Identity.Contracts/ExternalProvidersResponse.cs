namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>
/// Enabled external identity providers plus whether the browser should offer
/// the usual email/password login fallback.
/// </summary>
/// <param name="Providers">Browser chooser options.</param>
/// <param name="Password">Whether password login is enabled.</param>
public sealed record ExternalProvidersResponse
{
    /// <summary>
    /// Browser chooser options.
    /// </summary>
    public required IReadOnlyList<ExternalProviderResponse> Providers { get; init; }

    /// <summary>
    /// Whether password login is enabled from active configuration and request controls.
    /// </summary>
    public required bool Password { get; init; }
}
