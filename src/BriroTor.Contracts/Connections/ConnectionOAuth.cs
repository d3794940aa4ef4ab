namespace BriroTor.Contracts.Connections;

/// <summary>
/// The OAuth fields a connection holds: where to fetch a token, who is asking, and for what scope.
/// </summary>
public sealed record ConnectionOAuth
{
    /// <summary>
    /// ConnectionForEdit.ToString prints these fields, so no secret is kept here.
    /// </summary>
    public string? TokenEndpoint { get; init; }

    public string? ClientId { get; init; }

    public string? Scope { get; init; }

    /// <summary>What to send alongside the token, as a free-form document.</summary>
    public string? Extensions { get; init; }
}
