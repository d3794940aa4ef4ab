/*
 * Answers a topic-partitions query by checking the topic name and then starting three reads on the
 * same connection at once: the partition listing, per-replica log-dir sizes and ongoing
 * reassignments. Only a failed partition listing refuses the whole answer. A failed size or
 * reassignment read instead leaves those parts empty and sets a matching "unavailable" field.
 * Partitions are sorted by number, given their replica sizes when known, turned into views and
 * then overlaid with any reassignment for this topic.
 */
using System.Collections.ObjectModel;
using Jalronor.Sdk.Application.Handlers;
using Jalronor.Sdk.Domain;
using BriroTor.Application.Clusters;
using BriroTor.Contracts.Topics;
using BriroTor.Domain.Connections;
using BriroTor.Domain.Topics;

namespace BriroTor.Application.Topics;

/// <summary>Reads the topic's partitions, their log-dir sizes and ongoing reassignments together and folds them into one answer.</summary>
internal sealed class DescribeTopicPartitionsHandler(IKafkaClusterGateway clusters, IKafkaProtocol protocol) : IQueryHandler<DescribeTopicPartitions, TopicPartitionsAnswer>
{
    private readonly IKafkaClusterGateway _clusters = clusters ?? throw new ArgumentNullException(nameof(clusters));
    private readonly IKafkaProtocol _protocol = protocol ?? throw new ArgumentNullException(nameof(protocol));

    public async Task<TopicPartitionsAnswer> HandleAsync(DescribeTopicPartitions query, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(query);

        // An invalid name is refused here, before any call reaches the cluster.
        if (!TopicName.TryParse(query.Topic, out var topic, out var invalid))
        {
            return TopicPartitionsAnswer.Refused(DescriptionTranslation.Refusal(invalid));
        }

        var id = new ConnectionId(query.Id);
        // None of the three tasks is awaited before all are started, so they overlap. After
        // WhenAll, the later awaits just read finished results.
        var partitions = _clusters.DescribePartitionsAsync(id, topic, cancellationToken);
        var sizes = ReadLogDirsAsync(id, topic, cancellationToken);
        var reassignments = _protocol.ListReassignmentsAsync(id, topic, cancellationToken);
        await Task.WhenAll(partitions, sizes, reassignments).ConfigureAwait(false);

        var listing = await partitions.ConfigureAwait(false);
        // A null partition list means the listing failed, and its error becomes the refusal even
        // if sizes and reassignments came back fine.
        if (listing.Partitions is null)
        {
            return TopicPartitionsAnswer.Refused(DescriptionTranslation.Refusal(listing.Result.Error!));
        }

        var logDirs = await sizes.ConfigureAwait(false);
        // When the log-dir read failed, replicas stays null and each partition keeps the Sizes it
        // arrived with.
        var replicas = logDirs.Brokers is null ? null : SizeTranslation.Replicas(logDirs.Brokers, topic.Value);

        var views = listing.Partitions
            .OrderBy(partition => partition.Number)
            .Select(partition => replicas is null ? partition : partition with { Sizes = new Collection<ReplicaSize>(replicas[partition.Number].ToList()) })
            .Select(DescriptionTranslation.Viewed)
            .ToList();

        var ongoing = await reassignments.ConfigureAwait(false);
        if (ongoing.Reassignments is not null)
        {
            // Entries for other topics are dropped and the rest are keyed by partition number, so
            // two entries for one partition would make ToDictionary throw.
            var byPartition = ongoing.Reassignments
                .Where(reassignment => reassignment.Topic == topic.Value)
                .ToDictionary(reassignment => reassignment.Partition);
            // Views with no matching entry pass through unchanged.
            views = [.. views.Select(view => byPartition.TryGetValue(view.Number, out var reassigning)
                ? view with { Reassignment = ReassignmentTranslation.Viewed(reassigning).Reassignment }
                : view)];
        }

        // A partition with no recorded size leaves the total undefined rather than a floor the view would pass off as exact.
        var totalSize = replicas is not null && views.All(view => view.Size.HasValue)
            ? views.Sum(view => view.Size!.Value)
            : (long?)null;
        // Each side read reports its error in its own field, so the partition rows still render
        // when sizes or reassignments are missing.
        var shown = TopicPartitionsAnswer.Described(views) with
        {
            TotalSize = totalSize,
            TotalSizeShown = totalSize is { } total ? SizeTranslation.Shown(total) : null,
            SizeUnavailable = logDirs.Result.Error is { } error ? SizeTranslation.Unavailable(error) : null,
            // A cluster that can't speak the follow-up still shows the topic's partitions.
            ReassignmentUnavailable = ongoing.Result.Error is { } unsupported ? ReassignmentTranslation.Unavailable(unsupported) : null,
        };

        return shown;
    }

    /// <summary>
    /// Log-dir sizes are requested per broker, so the cluster is described first to learn the
    /// broker ids. If that fails, the error is returned as a refused reading, which the handler
    /// treats like a failed log-dir read.
    /// </summary>
    private async Task<LogDirsReading> ReadLogDirsAsync(ConnectionId id, TopicName topic, CancellationToken cancellationToken)
    {
        var reach = await _clusters.DescribeAsync(id, cancellationToken).ConfigureAwait(false);
        if (reach.Overview is not { } overview)
        {
            return LogDirsReading.Refused(reach.Result.Error!);
        }
        // Every broker listed in the overview is asked about this one topic only.
        return await _protocol.DescribeLogDirsAsync(id, [.. overview.Brokers.Select(broker => broker.Id)], [topic], cancellationToken)
            .ConfigureAwait(false);
    }
}
