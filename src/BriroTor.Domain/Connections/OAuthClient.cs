namespace BriroTor.Domain.Connections;

/// <summary>
/// The client credentials OAuth 2.0 grant a connection authenticates with: an endpoint
/// that issues tokens, and an identity to be issued some.
/// </summary>
/// <remarks>
/// A client secret is deliberately not here; it is kept apart from the saved settings.
/// </remarks>
public sealed record OAuthClient
{
    /// <summary>The authorisation server's token endpoint.</summary>
    public required Uri TokenEndpoint { get; init; }

    /// <summary>Who the grant is sent to the endpoint as.</summary>
    public required string ClientId { get; init; }

    /// <summary>The scope to request, or none.</summary>
    public string? Scope { get; init; }

    /// <summary>
    /// The <c>key=value</c> pairs sent with the request, one pair per line as typed.
    /// </summary>
    public string? Extensions { get; init; }
}
