namespace BriroTor.Infrastructure.Sessions;

/// <summary>
/// The container for the saved sessions, so the session file can carry more later without
/// ceasing to deserialize.
/// </summary>
internal sealed record SessionsRecord
{
    /// <summary>The saved sessions.</summary>
    public required IReadOnlyList<SessionRecord> Sessions { get; init; }
}
