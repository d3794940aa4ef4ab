using System.Diagnostics.CodeAnalysis;

namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>
/// Response for an external login start request.
/// </summary>
/// <param name="AuthorizationUrl">The URL to redirect the browser to.</param>
public sealed record ExternalStartResponse
{
    /// <summary>
    /// The URL to redirect the browser to for the authorization process.
    /// </summary>
    public required string? AuthorizationUrl { get; init; }
}
