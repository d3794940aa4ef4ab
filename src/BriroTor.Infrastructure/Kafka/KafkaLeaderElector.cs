using Confluent.Kafka;
using Confluent.Kafka.Admin;
using BriroTor.Application.Topics;
using BriroTor.Domain.Topics;
using TopicPartition = Confluent.Kafka.TopicPartition;

namespace BriroTor.Infrastructure.Kafka;

/// <summary>
/// Elects leaders through the admin API's <c>ElectLeaders</c> (KIP-460), which the managed client exposes
/// without a <c>kafka-leader-election.sh</c> subprocess.
/// </summary>
/// <remarks>
/// The broker answers each partition on its own, and a partition that needs no election is answered with
/// <see cref="ErrorCode.ElectionNotNeeded"/> rather than with a refusal, so errors surface per partition
/// rather than wholesale.
/// </remarks>
internal static class KafkaLeaderElector
{
    private static readonly TimeSpan SettleStep = TimeSpan.FromMilliseconds(100);

    /// <summary>
    /// Elects leaders for <paramref name="partitions"/> — or every partition of the topic when the set is
    /// absent — and reports what each partition settled on.
    /// </summary>
    /// <remarks>
    /// When any partition was elected, the call waits up to <paramref name="settleTimeout"/> for the new
    /// leadership to show in the cluster's metadata before returning the report.
    /// </remarks>
    public static async Task<ElectionReport> ElectAsync(
        IAdminClient client,
        TopicName topic,
        IReadOnlyList<int>? partitions,
        LeaderElectionKind kind,
        TimeSpan timeout,
        TimeSpan settleTimeout,
        CancellationToken cancellationToken)
    {
        // A null set means every partition of the topic, read from a fresh describe. An explicit
        // empty list is not widened to all partitions.
        var requested = partitions ?? (await KafkaTopicDescriber
            .DescribePartitionsAsync(client, topic, timeout, cancellationToken)
            .ConfigureAwait(false))
            .Partitions
            .Select(partition => partition.Number)
            .ToList();

        // With nothing to elect, no request is sent and the report is settled with no answers.
        if (requested.Count == 0)
            return new ElectionReport(requested, [], ElectionStatus.Settled);

        var set = requested.Select(partition => new TopicPartition(topic.Value, new Partition(partition)));

        try
        {
            List<TopicPartitionError> answers;
            try
            {
                answers = (await client
                    .ElectLeadersAsync(kind.ToElectionType(), set, new ElectLeadersOptions { RequestTimeout = timeout })
                    .WaitAsync(timeout, cancellationToken)
                    .ConfigureAwait(false)).TopicPartitions;
            }
            catch (ElectLeadersException partly)
            {
                // The client throws once any partition answers an error, ElectionNotNeeded among them; the
                // answer of each partition is still in its report.
                answers = partly.Results.TopicPartitions;
            }

            // An unknown topic or partition is turned into one failure for the whole request, so
            // every requested partition is reported as refused instead of only the partitions the
            // broker named.
            if (answers.Any(result => result.Error.Code == ErrorCode.UnknownTopicOrPart))
                throw new KafkaException(ErrorCode.UnknownTopicOrPart);

            // Answers for other topics are dropped. A partition the broker never answered has no
            // entry here, though it stays in the requested list.
            var answered = answers
                .Where(result => result.Topic == topic.Value)
                .Select(result => result.Error.Code switch
                {
                    ErrorCode.NoError => PartitionElection.Elected(result.Partition),
                    ErrorCode.ElectionNotNeeded => PartitionElection.NotNeeded(result.Partition),
                    _ => PartitionElection.Refused(result.Partition, result.Error.Reason),
                })
                .ToList();

            var elected = answered.Where(election => election.State == PartitionElectionState.Elected)
                .Select(election => election.Partition)
                .ToHashSet();

            // The settle wait runs only when at least one partition was elected. Partitions that
            // were not needed or were refused have no new leader to wait for.
            if (elected.Count > 0)
            {
                try
                {
                    await SettleAsync(
                        client,
                        topic,
                        elected,
                        kind,
                        timeout,
                        settleTimeout,
                        cancellationToken).ConfigureAwait(false);
                }
                catch (KafkaException)
                {
                    // A failed settle probe leaves the broker's answers as they were reported.
                }
            }

            return new ElectionReport(requested, answered, ElectionStatus.Settled);
        }
        catch (KafkaException failed)
        {
            // One envelope refuses the whole request; the report still shows the rejection rather than
            // collapsing to a transport failure.
            return new ElectionReport(requested, requested.Select(partition =>
                PartitionElection.Refused(partition, failed.Error.Reason)), ElectionStatus.Settled);
        }
    }

    // Once a partition is elected the cluster still reports the old leader until its metadata propagates,
    // so this waits, within the settle window, until a fresh describe shows the elected leadership.
    private static async Task SettleAsync(
        IAdminClient client,
        TopicName topic,
        IReadOnlySet<int> elected,
        LeaderElectionKind kind,
        TimeSpan timeout,
        TimeSpan settleTimeout,
        CancellationToken cancellationToken)
    {
        var until = DateTimeOffset.UtcNow + settleTimeout;
        while (DateTimeOffset.UtcNow < until)
        {
            var remaining = until - DateTimeOffset.UtcNow;
            // Each probe is capped by whatever is left of the settle window, so a slow describe
            // cannot run past the deadline. For example, with a 5 s timeout and 1.2 s left, the
            // probe gets 1.2 s.
            var probeTimeout = remaining < timeout ? remaining : timeout;
            var description = await KafkaTopicDescriber
                .DescribeLeadersAsync(client, topic, probeTimeout, cancellationToken)
                .ConfigureAwait(false);
            var partitions = description.Partitions;
            // A preferred election waits until the preferred replica leads. Other kinds only wait
            // until some leader exists. A describe with no partitions counts as not yet settled.
            if (partitions is not null && partitions
                .Where(partition => elected.Contains(partition.Number))
                .All(partition => kind == LeaderElectionKind.Preferred
                    ? partition.IsLeaderPreferred
                    : !partition.IsLeaderless))
                break;

            // The delay is cancellable, so cancelling aborts the settle wait instead of ending it
            // quietly.
            await Task.Delay(SettleStep, cancellationToken).ConfigureAwait(false);
        }

        // Reading the latest offsets of the elected partitions only succeeds once the new leaders serve them,
        // so the remaining settle window is spent retrying that read.
        var offsets = elected.Select(partition => new TopicPartitionOffsetSpec
        {
            TopicPartition = new TopicPartition(topic.Value, new Partition(partition)),
            OffsetSpec = Confluent.Kafka.Admin.OffsetSpec.Latest(),
        }).ToList();

        // This loop shares the same deadline as the first one. If the metadata wait used up the
        // window, the offsets read is skipped, and the report is still returned.
        while (DateTimeOffset.UtcNow < until)
        {
            var remaining = until - DateTimeOffset.UtcNow;
            try
            {
                await client
                    .ListOffsetsAsync(offsets, new ListOffsetsOptions { RequestTimeout = remaining })
                    .WaitAsync(remaining, cancellationToken)
                    .ConfigureAwait(false);
                break;
            }
            catch (Exception handled) when (handled is KafkaException or TimeoutException)
            {
                await Task.Delay(SettleStep, cancellationToken).ConfigureAwait(false);
            }
        }
    }
}
