namespace BriroTor.Domain.Connections;

/// <summary>
/// The OAuth 2.0 client credentials choice as it stands on the form, not yet
/// assembled.
/// </summary>
/// <remarks>
/// This is <see cref="OAuthClient"/> as typed: the endpoint is still its spelling, and
/// the secret itself is never held, only whether one was given.
/// </remarks>
public sealed record OAuthChoice
{
    /// <summary>The authorisation server's token endpoint, as typed.</summary>
    public string? TokenEndpoint { get; init; }

    /// <summary>Who the grant is sent to the endpoint as.</summary>
    public string? ClientId { get; init; }

    /// <summary>The scope to request, or none.</summary>
    public string? Scope { get; init; }

    /// <summary>
    /// The <c>key=value</c> pairs sent with the request, one pair per line as typed.
    /// </summary>
    public string? Extensions { get; init; }

    /// <summary>Whether a client secret was typed.</summary>
    public bool ClientSecretGiven { get; init; }
}
