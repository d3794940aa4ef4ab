/*
 * Purges a Kafka topic's records below a caller-given offset per partition through the admin
 * client, and reports the outcome per partition or as one refusal. PurgeAsync first reads bounds:
 * it describes the topic's leaders, then lists each requested partition's earliest offset. It then
 * sends every bound in a single delete-records request. Each call shares no state, and every
 * broker failure is turned into a refusal value. Cancellation is not caught here, so it propagates
 * to the caller.
 */
using Confluent.Kafka;
using Confluent.Kafka.Admin;
using BriroTor.Application.Topics;
using BriroTor.Domain.Clusters;
using BriroTor.Domain.Topics;

namespace BriroTor.Infrastructure.Kafka;

/// <summary>
/// Deletes a topic's records up to a per-partition offset. Each
/// partition's earliest offset is read first, and the records up to each bound are then
/// deleted in one operation for the whole topic.
/// </summary>
internal static class KafkaTopicPurger
{
    /// <summary>
    /// Deletes the records before each partition's bound, reporting each one's outcome
    /// separately. An error that concerns the whole topic refuses the whole purge; any
    /// other error is reported for that partition alone, and the rest are still deleted.
    /// </summary>
    public static async Task<PurgeReport> PurgeAsync(
        IAdminClient client,
        TopicName topic,
        IReadOnlyList<PartitionEnd> ends,
        TimeSpan timeout,
        CancellationToken cancellationToken)
    {
        // Each reading sets exactly one of Bounds or Refusal, which is why Refusal can be
        // dereferenced whenever Bounds is null.
        var reading = await ReadBoundsAsync(
            client, topic, ends, timeout, cancellationToken).ConfigureAwait(false);

        return reading.Bounds is { } bounds
            ? await DeleteUpToAsync(client, topic, bounds, timeout, cancellationToken)
                .ConfigureAwait(false)
            : PurgeReport.Refused(reading.Refusal!);
    }

    private static async Task<BoundsReading> ReadBoundsAsync(
        IAdminClient client,
        TopicName topic,
        IReadOnlyList<PartitionEnd> ends,
        TimeSpan timeout,
        CancellationToken cancellationToken)
    {
        // With no partition there is nothing to read.
        if (ends.Count == 0)
        {
            // An empty bound list reaches DeleteUpToAsync, which answers Done with no partitions
            // and makes no broker call.
            return new BoundsReading { Bounds = Array.Empty<PartitionBounds>() };
        }

        var partitions = await KafkaTopicDescriber.DescribeLeadersAsync(
                client, topic, timeout, cancellationToken)
            .ConfigureAwait(false);

        // The description only gates the purge. When it fails, its error becomes the refusal and
        // no offsets are listed.
        if (partitions.Partitions is null)
        {
            return new BoundsReading { Refusal = partitions.Result.Error };
        }

        var topicPartitions = ends
            .Select(end => new TopicPartition(
                topic.Value, new Partition(end.Partition)))
            .ToList();

        try
        {
            var earliest = await OffsetsAsync(
                    client, topicPartitions, OffsetSpec.Earliest(), timeout, cancellationToken)
                .ConfigureAwait(false);

            // Start is the partition's earliest offset before deletion and End is the caller's
            // bound. A partition missing from the listing gets Start 0.
            return new BoundsReading
            {
                Bounds = ends
                    .Select(end => new PartitionBounds
                    {
                        Partition = end.Partition,
                        Start = earliest.GetValueOrDefault(end.Partition),
                        End = end.Offset,
                    })
                    .ToList(),
            };
        }
        catch (ListOffsetsException exception)
        {
            // Picks the first partition-level error that is set and falls back to the exception's
            // own error when every partition reported success.
            var first = exception.Result.ResultInfos
                .Select(info => info.TopicPartitionOffsetError.Error)
                .FirstOrDefault(error => error.IsError)
                ?? exception.Error;

            return new BoundsReading { Refusal = RequestErrors.PurgeRefusal(first) };
        }
        catch (KafkaException exception)
        {
            return new BoundsReading { Refusal = RequestErrors.PurgeRefusal(exception.Error) };
        }
        catch (TimeoutException)
        {
            // WaitAsync raises TimeoutException when the listing outlasts the timeout.
            return new BoundsReading { Refusal = ClusterErrors.TimedOut(string.Empty) };
        }
    }

    private static async Task<PurgeReport> DeleteUpToAsync(
        IAdminClient client,
        TopicName topic,
        IReadOnlyList<PartitionBounds> bounds,
        TimeSpan timeout,
        CancellationToken cancellationToken)
    {
        if (bounds.Count == 0)
        {
            return PurgeReport.Done(Array.Empty<PartitionPurge>());
        }

        // The earliest offsets are kept by partition so the number of removed records can be
        // computed once the new low watermarks are known.
        var starts = bounds.ToDictionary(bound => bound.Partition, bound => bound.Start);

        // Kafka deletes the records whose offsets are below the given offset, so End is an
        // exclusive bound.
        var requests = bounds
            .Select(bound => new TopicPartitionOffset(
                topic.Value,
                new Partition(bound.Partition),
                new Offset(bound.End)))
            .ToList();

        // Both the success path and the partial-failure path produce this same tuple shape, so a
        // single mapping handles them below.
        IReadOnlyList<(int Partition, long NewLowWatermark, Error Error)> results;

        try
        {
            // The same timeout is applied to the request and to the broker-side operation, and
            // WaitAsync bounds the caller's wait as well.
            var deleted = await client.DeleteRecordsAsync(
                    requests,
                    new DeleteRecordsOptions
                    {
                        RequestTimeout = timeout,
                        OperationTimeout = timeout,
                    })
                .WaitAsync(timeout, cancellationToken)
                .ConfigureAwait(false);

            results = deleted
                .Select(result => (result.Partition.Value, result.Offset.Value, new Error(ErrorCode.NoError)))
                .ToList();
        }
        catch (DeleteRecordsException exception)
        {
            // A partial failure still carries per-partition results, so partitions that were
            // purged are reported alongside the ones that failed.
            results = exception.Results
                .Select(result => (result.Partition.Value, result.Offset.Value, result.Error))
                .ToList();
        }
        catch (KafkaException exception)
        {
            return PurgeReport.Refused(RequestErrors.PurgeRefusal(exception.Error));
        }
        catch (TimeoutException)
        {
            return PurgeReport.Refused(ClusterErrors.TimedOut(string.Empty));
        }

        var errors = results.Select(result => result.Error)
            .Where(error => error.IsError)
            .ToList();

        // An authorization or policy error refuses the whole purge, even if some partitions
        // reported success.
        if (errors.FirstOrDefault(IsOfTheWhole) is { } whole)
        {
            return PurgeReport.Refused(RequestErrors.PurgeRefusal(whole));
        }

        // Every partition answering that it is unknown means the topic itself is gone.
        if (errors.Count > 0 && errors.Count == results.Count
            && errors.All(error => error.Code == ErrorCode.UnknownTopicOrPart))
        {
            // Only reached when every result failed with UnknownTopicOrPart. The first error's
            // reason stands for all of them.
            return PurgeReport.Refused(TopicErrors.Gone(errors[0].Reason));
        }

        // The purged count is the new low watermark minus the old earliest offset, floored at
        // zero. For example, a start of 100 and a new watermark of 250 gives 150, and a start of
        // 300 with a watermark of 250 gives 0. Results are ordered by partition number.
        return PurgeReport.Done(
            results.OrderBy(result => result.Partition)
                .Select(result => result.Error.IsError
                    ? PartitionPurge.Refused(result.Partition, result.Error.Reason)
                    : PartitionPurge.Purged(
                        result.Partition,
                        result.NewLowWatermark,
                        Math.Max(0, result.NewLowWatermark - starts.GetValueOrDefault(result.Partition))))
                .ToList());
    }

    /// <summary>
    /// Only these three codes are treated as applying to the whole topic. Every other error stays
    /// with its own partition.
    /// </summary>
    private static bool IsOfTheWhole(Error error) => error.Code switch
    {
        ErrorCode.TopicAuthorizationFailed
            or ErrorCode.ClusterAuthorizationFailed
            or ErrorCode.PolicyViolation => true,

        _ => false,
    };

    /// <summary>
    /// Maps each partition number to the offset the broker returned for the given spec.
    /// </summary>
    private static async Task<Dictionary<int, long>> OffsetsAsync(
        IAdminClient client,
        IReadOnlyList<TopicPartition> partitions,
        OffsetSpec spec,
        TimeSpan timeout,
        CancellationToken cancellationToken)
    {
        var result = await client.ListOffsetsAsync(
                partitions.Select(partition => new TopicPartitionOffsetSpec
                {
                    TopicPartition = partition,
                    OffsetSpec = spec,
                }),
                new ListOffsetsOptions { RequestTimeout = timeout })
            .WaitAsync(timeout, cancellationToken)
            .ConfigureAwait(false);

        return result.ResultInfos.ToDictionary(
            info => info.TopicPartitionOffsetError.Partition.Value,
            info => info.TopicPartitionOffsetError.Offset.Value);
    }
}
