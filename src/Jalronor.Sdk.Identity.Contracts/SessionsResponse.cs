/*
 * Wraps a user's concurrent sign-ins in one list.
 */
namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>The list of concurrent sign-ins.</summary>
public sealed record SessionsResponse
{
    /// <summary>
    /// Defaults to an empty array when unset, so a response with no sessions still has a usable
    /// Count.
    /// </summary>
    public IReadOnlyList<SessionResponse> Sessions { get; init; } = Array.Empty<SessionResponse>();

    /// <summary>
    /// Prints only the session count, not any session's agent or address.
    /// </summary>
    public override string ToString() => $"{nameof(SessionsResponse)} {{ {nameof(Sessions)} = {Sessions.Count} }}";
}
