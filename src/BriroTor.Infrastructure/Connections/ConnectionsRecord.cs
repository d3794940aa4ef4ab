namespace BriroTor.Infrastructure.Connections;

/// <summary>
/// The container of <c>connections.json</c>, so the file can carry more later without ceasing to
/// deserialize.
/// </summary>
internal sealed record ConnectionsRecord
{
    /// <summary>The saved connections, in the order they were added.</summary>
    public required IReadOnlyList<ConnectionRecord> Connections { get; init; }
}
