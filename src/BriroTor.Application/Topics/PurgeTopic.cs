using Jalronor.Sdk.Application.Commands;

using BriroTor.Contracts.Topics;

namespace BriroTor.Application.Topics;

/// <summary>
/// Purge a topic's partitions back to the offset the user's read had returned
/// — the sole destructive operation. The store deletes it to
/// that reading's exact count, not to the time the send lands.
/// </summary>
/// <param name="Id">a new identification.</param>
/// <param name="Topic">the topic's name.</param>
/// <param name="Ends">the partitions, as they were read.</param>
public sealed record PurgeTopic(
    Guid Id,
    string Topic,
    IReadOnlyList<PurgeEnd> Ends) : ICommand<PurgeTopicAnswer>;
