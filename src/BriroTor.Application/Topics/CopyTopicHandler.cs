using System.Runtime.CompilerServices;
using Jalronor.Sdk.Application.Handlers;
using Jalronor.Sdk.Domain;
using BriroTor.Application.Clusters;
using BriroTor.Contracts.Topics;
using BriroTor.Domain.Connections;
using BriroTor.Domain.Topics;

namespace BriroTor.Application.Topics;

/// <summary>
/// Copies a topic into a new one, reporting as each partition goes; a rename is the same copy with
/// the source deleted once every partition has landed.
/// </summary>
/// <remarks>
/// A name that cannot be copied to is refused before the cluster is asked. The source is deleted
/// only after the copy is done, so a copy that stops short never costs the source.
/// </remarks>
internal sealed class CopyTopicHandler : IStreamQueryHandler<CopyTopic, CopyTopicProgress>
{
    private readonly IKafkaClusterGateway _clusters;

    public CopyTopicHandler(IKafkaClusterGateway clusters)
    {
        ArgumentNullException.ThrowIfNull(clusters);
        _clusters = clusters;
    }

    public async IAsyncEnumerable<CopyTopicProgress> Handle(
        CopyTopic query,
        [EnumeratorCancellation] CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(query);

        if (!TopicName.TryParse(query.Topic, out var source, out var invalid))
        {
            yield return Refused(invalid, []);
            yield break;
        }

        if (!TopicCopy.TryCreate(source, query.NewName, query.DeleteSource, out var copy, out var refused))
        {
            yield return Refused(refused, []);
            yield break;
        }

        var connection = new ConnectionId(query.Id);
        await foreach (var progress in _clusters.CopyTopicAsync(connection, copy, cancellationToken)
                           .WithCancellation(cancellationToken).ConfigureAwait(false))
        {
            if (progress.Result.Error is { } error)
            {
                yield return Refused(error, progress.Partitions);
                yield break;
            }

            if (!progress.IsDone)
            {
                yield return Viewed(CopyState.Copying, progress.Partitions) with { Partition = progress.Current ?? 0 };
                continue;
            }

            var copied = Viewed(CopyState.Copied, progress.Partitions);
            if (!copy.DeleteSource)
            {
                yield return copied;
                yield break;
            }

            // The copy is whole, so the source can go. When it will not, the copy still stands and
            // the answer says why the source is still there.
            var deleted = await _clusters.DeleteTopicAsync(connection, copy.Source, cancellationToken).ConfigureAwait(false);
            yield return deleted.Error is { } kept
                ? Explained(copied, kept)
                : copied with { SourceDeleted = true };
            yield break;
        }
    }

    /// <summary>A report of where the copy stands, counted over every partition.</summary>
    private static CopyTopicProgress Viewed(CopyState state, IReadOnlyList<PartitionCopy> partitions) => new()
    {
        State = state,
        Partitions = partitions.Count,
        Copied = partitions.Sum(partition => partition.Copied),
        Total = partitions.Sum(partition => partition.Total),
    };

    private static CopyTopicProgress Refused(Error error, IReadOnlyList<PartitionCopy> partitions) =>
        Explained(Viewed(CopyState.Refused, partitions), error);

    /// <summary>
    /// Errors about the topic are the caller's to correct; every other error is the cluster's
    /// refusal.
    /// </summary>
    private static CopyTopicProgress Explained(CopyTopicProgress progress, Error error) =>
        TopicTranslation.IsOfATopic(error)
            ? progress with { Refused = TopicTranslation.Refusal(error) }
            : progress with { Refusal = ClusterTranslation.Refusal(error) };
}
