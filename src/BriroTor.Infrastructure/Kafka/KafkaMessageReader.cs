using System.Buffers;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Confluent.Kafka;
using BriroTor.Application.Clusters;
using BriroTor.Application.Messages;
using BriroTor.Domain.Clusters;
using BriroTor.Domain.Messages;
using Microsoft.Extensions.Logging;

namespace BriroTor.Infrastructure.Kafka;

/// <summary>
/// Reads messages in bounds, without a consumer group, and pages: an assigned
/// consumer fetches each partition from where the request starts and stops where its span ends,
/// and a start at a moment asks `offsetsForTimes` where that moment is on each partition. The polling and the
/// Kafka `ConsumeResult` stay in this layer; what comes out is payloads, a size, and how far the
/// reading reached on each partition.
/// </summary>
internal sealed partial class KafkaMessageReader(ILogger log, TimeSpan limit, MskTokenRefresh tokens)
{
    private static readonly TimeSpan PollStep = TimeSpan.FromMilliseconds(200);

    /// <summary>
    /// The client's calls block, so the whole reading runs on the thread pool.
    /// </summary>
    public Task<MessageReading> ReadAsync(
        IAdminClient admin,
        ClusterAccess access,
        ReadRequest request,
        CancellationToken cancellationToken) =>
        Task.Run(() => Read(admin, access, request, cancellationToken), cancellationToken);

    public Task<MessageLookup> GetAsync(
        IAdminClient admin,
        ClusterAccess access,
        MessageAddress address,
        TimeSpan limit,
        CancellationToken cancellationToken) =>
        Task.Run(() => Get(admin, access, address, limit, cancellationToken), cancellationToken);

    // A topic that is not there any more is not a failure the surface should explain further:
    // the reading has nothing to show it.
    private static Jalronor.Sdk.Domain.Error Refusal(Confluent.Kafka.Error error) =>
        error.Code is ErrorCode.Local_UnknownPartition or ErrorCode.Local_UnknownTopic or ErrorCode.UnknownTopicOrPart
            ? MessageErrors.TopicGone(error.Reason)
            : RequestErrors.Refusal(error);

    private MessageReading Read(
        IAdminClient admin,
        ClusterAccess access,
        ReadRequest request,
        CancellationToken cancellationToken)
    {
        var clock = Stopwatch.StartNew();
        // One clock covers metadata, watermarks, the time lookup and polling, so all the steps
        // together stay within `limit`.
        TimeSpan Left() => limit - clock.Elapsed;

        try
        {
            var wanted = PartitionsOf(admin, request, Left());
            if (wanted is null)
            {
                return MessageReading.Refused(MessageErrors.TopicGone(string.Empty));
            }

            using var consumer = ConsumerOf(access);

            var bounds = wanted.ToDictionary(
                partition => partition,
                partition => consumer.QueryWatermarkOffsets(
                    new TopicPartition(request.Topic.Value, partition), Left()));

            // Offsets are looked up by time only for a start at a moment. Other starts use the
            // watermarks alone.
            var found = request.Start.Kind == ReadStartKind.Timestamp
                ? FoundAt(consumer, request, bounds, Left())
                : null;

            // `SpanOf` returns no span for a partition with nothing to read, and `OfType` drops
            // those. A partition with no offset found for the moment passes null.
            var spans = bounds.Select(bound => request.SpanOf(
                bound.Key,
                bound.Value.Low,
                bound.Value.High,
                found?.GetValueOrDefault(bound.Key))).OfType<PartitionSpan>()
                .ToDictionary(span => span.Partition);

            // With no partition to read, the page is empty and the consumer is never assigned.
            if (spans.Count == 0)
            {
                return MessageReading.Read(request.Arrange([], []));
            }

            consumer.Assign(spans.Values.Select(span => new TopicPartitionOffset(
                request.Topic.Value, span.Partition, span.From)));

            try
            {
                return Gather(consumer, request, spans, Left, cancellationToken);
            }
            finally
            {
                // Unassign runs even when gathering throws, before the consumer is disposed.
                consumer.Unassign();
            }
        }
        catch (KafkaException failure)
        {
            return MessageReading.Refused(Refusal(failure.Error));
        }
    }

    /// <summary>
    /// A consumer with no group of its own — it is assigned whole partitions and never subscribes to
    /// anything, so it does not join a group and commits nothing — and its callbacks on the log.
    /// </summary>
    public IConsumer<byte[], byte[]> ConsumerOf(ClusterAccess access)
    {
        var builder = new ConsumerBuilder<byte[], byte[]>(KafkaClientConfiguration.ReaderOf(access))
            .SetKeyDeserializer(Deserializers.ByteArray)
            .SetValueDeserializer(Deserializers.ByteArray)
            .SetLogHandler((_, message) => ReaderLogged(log, message.Facility, message.Name, message.Message))
            .SetErrorHandler((_, error) => ReaderFailed(log, error.Code, error.Reason));

        var refresh = tokens.HandlerOf(access);
        if (refresh is null)
        {
            return builder.Build();
        }

        // `SetOAuthBearerTokenRefreshHandler` registers a callback and tells the client it has one;
        // the token still has to be handed over once before it sends anything, which the first
        // zero-length poll does.
        builder.SetOAuthBearerTokenRefreshHandler(
            (client, config) => refresh(client, config));

        var consumer = builder.Build();
        // Nothing is assigned yet, so this poll delivers no message.
        consumer.Consume(TimeSpan.Zero);
        return consumer;
    }

    private MessageLookup Get(
        IAdminClient admin,
        ClusterAccess access,
        MessageAddress address,
        TimeSpan limit,
        CancellationToken cancellationToken)
    {
        var clock = Stopwatch.StartNew();
        // This uses the `limit` passed to the lookup, not the reader's own limit.
        TimeSpan Left() => limit - clock.Elapsed;

        try
        {
            var metadata = admin.GetMetadata(Left());
            var topic = metadata.Topics.SingleOrDefault(topic => topic.Topic == address.Topic.Value);
            // A missing topic or partition is treated as a vanished message, the same as the error
            // codes in `LookupRefusal`.
            if (topic is null
                || (!topic.Error.IsError && !topic.Partitions.Any(partition => partition.PartitionId == address.Partition)))
            {
                return MessageLookup.Refused(MessageErrors.MessageGone(string.Empty));
            }

            // A topic that is listed with an error is raised as a Kafka failure, so the catch
            // below maps it through `LookupRefusal`.
            if (topic.Error.IsError)
            {
                throw new KafkaException(topic.Error);
            }

            // Confluent reports an unknown topic in the metadata response itself ("Broker: Unknown
            // topic or partition"), not as a request error. The caller's contract is that a removed
            // message comes back as MessageGone — the user has already navigated to it — so the two
            // answers must agree.
            using var consumer = ConsumerOf(access);
            var topicPartition = new TopicPartition(address.Topic.Value, address.Partition);

            // Watermarks are read before the message is fetched; a message removed since it was
            // listed is gone, not an address error.
            var bounds = consumer.QueryWatermarkOffsets(topicPartition, Left());
            // The low watermark is inclusive and the high one is exclusive. With low 5 and high
            // 12, offsets 5 through 11 can be fetched.
            if (address.Offset < bounds.Low.Value || address.Offset >= bounds.High.Value)
            {
                return MessageLookup.Refused(MessageErrors.MessageGone(string.Empty));
            }

            consumer.Assign(new TopicPartitionOffset(topicPartition, address.Offset));

            try
            {
                return First(consumer, address, Left, cancellationToken);
            }
            finally
            {
                consumer.Unassign();
            }
        }
        catch (KafkaException failure)
        {
            return MessageLookup.Refused(LookupRefusal(failure.Error));
        }
    }

    private static MessageLookup First(
        IConsumer<byte[], byte[]> consumer,
        MessageAddress address,
        Func<TimeSpan> left,
        CancellationToken cancellationToken)
    {
        ConsumeResult<byte[], byte[]>? result;
        do
        {
            cancellationToken.ThrowIfCancellationRequested();
            var budget = left();
            if (budget <= TimeSpan.Zero)
            {
                return MessageLookup.Refused(ClusterErrors.TimedOut(string.Empty));
            }

            try
            {
                // Polls are bounded the same way as when reading a page, so a lookup never
                // outlasts its own limit.
                result = consumer.Consume(budget < PollStep ? budget : PollStep);
            }
            catch (ConsumeException failure)
            {
                return MessageLookup.Refused(LookupRefusal(failure.Error));
            }
        }
        while (result is null);

        // Consuming at the low watermark also yields a past-end result where the offset remained
        // addressable but its log range is empty. Never mistake either response for the message.
        if (result.IsPartitionEOF || result.Offset.Value != address.Offset)
        {
            return MessageLookup.Refused(MessageErrors.MessageGone(string.Empty));
        }

        return MessageLookup.Found(Whole(result));
    }

    /// <summary>
    /// Unlike `Refusal`, an out-of-range offset also counts as gone here, since the message was
    /// removed after it was listed.
    /// </summary>
    private static Jalronor.Sdk.Domain.Error LookupRefusal(Confluent.Kafka.Error error) =>
        error.Code is ErrorCode.Local_UnknownPartition or ErrorCode.Local_UnknownTopic
            or ErrorCode.OffsetOutOfRange or ErrorCode.UnknownTopicOrPart
            ? MessageErrors.MessageGone(error.Reason)
            : RequestErrors.Refusal(error);

    private static WholeMessage Whole(ConsumeResult<byte[], byte[]> consumed)
    {
        var message = consumed.Message;
        var (timestamp, timestampKind) = TimestampOf(message.Timestamp);

        return new WholeMessage
        {
            Partition = consumed.Partition.Value,
            Offset = consumed.Offset.Value,
            Timestamp = timestamp,
            TimestampKind = timestampKind,
            Key = MessageBody.Of(message.Key),
            Headers = [.. (message.Headers ?? new Headers()).Select(header => new MessageHeader
            {
                Name = header.Key,
                Value = MessageBody.Of(header.GetValueBytes()),
            })],
            Value = MessageBody.Of(message.Value),
            Size = new MessageSize((message.Key?.Length ?? 0L) + (message.Value?.Length ?? 0L)),
        };
    }

    /// <summary>A moment only where the broker says which kind it is; otherwise none.</summary>
    private static (DateTimeOffset? Timestamp, TimestampKind Kind) TimestampOf(Timestamp timestamp)
    {
        var kind = timestamp.Type switch
        {
            TimestampType.CreateTime => TimestampKind.Created,
            TimestampType.LogAppendTime => TimestampKind.Logged,
            _ => TimestampKind.Unavailable,
        };

        // The Unix milliseconds are used only when the type is known. Otherwise the moment is left
        // null.
        return (kind is TimestampKind.Created or TimestampKind.Logged
                ? DateTimeOffset.FromUnixTimeMilliseconds(timestamp.UnixTimestampMs)
                : null, kind);
    }

    /// <summary>Picked or all of the topic's partitions; none of them where the picked one does not exist.</summary>
    private static IReadOnlyList<int>? PartitionsOf(IAdminClient admin, ReadRequest request, TimeSpan timeout)
    {
        var metadata = admin.GetMetadata(timeout);
        var topic = metadata.Topics.SingleOrDefault(topic => topic.Topic == request.Topic.Value);
        if (topic is null)
        {
            return null;
        }

        // A topic listed with an error goes through the same mapping as any other Kafka failure in
        // `Read`.
        if (topic.Error.IsError)
        {
            throw new KafkaException(topic.Error);
        }

        // Partitions are sorted by id, so the spans and the result keep a stable order.
        var partitions = topic.Partitions.Select(partition => partition.PartitionId).Order().ToList();
        // A picked partition the topic does not have yields null, which the caller reports as a
        // topic that is gone.
        return request.Partition is { } picked
            ? partitions.Contains(picked) ? [picked] : null
            : partitions;
    }

    private static Dictionary<int, long?> FoundAt(
        IConsumer<byte[], byte[]> consumer,
        ReadRequest request,
        IReadOnlyDictionary<int, WatermarkOffsets> bounds,
        TimeSpan timeout)
    {
        var offsets = consumer.OffsetsForTimes(
            [.. bounds.Keys.Select(partition => new TopicPartitionTimestamp(
                request.Topic.Value, partition, new Timestamp(request.Start.Timestamp!.Value)))],
            timeout);

        // A special offset means the partition has no message at or after the moment, so it maps
        // to null and not to a position.
        return offsets.ToDictionary(
            offset => offset.Partition.Value,
            offset => offset.Offset.IsSpecial ? (long?)null : offset.Offset.Value);
    }

    /// <summary>
    /// Reads the assigned partitions and stops a partition at the end of its span or at the limit; it
    /// stops the whole reading when the time is up. `MessageReading.Read` is what says whether there is more.
    /// </summary>
    private static MessageReading Gather(
        IConsumer<byte[], byte[]> consumer,
        ReadRequest request,
        Dictionary<int, PartitionSpan> spans,
        Func<TimeSpan> left,
        CancellationToken cancellationToken)
    {
        var gathered = new List<Message>();
        // A count is kept for each partition, so `request.Limit` applies to each partition
        // separately and not to the page as a whole.
        var take = spans.Keys.ToDictionary(partition => partition, _ => 0);
        // Reach starts at each span's start, so a partition that yields nothing reports no
        // progress.
        var reached = spans.Values.ToDictionary(span => span.Partition, span => span.From);
        var stopped = new HashSet<int>();

        while (stopped.Count < spans.Count)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var budget = left();
            if (budget <= TimeSpan.Zero)
            {
                // When time runs out with nothing gathered, the reading counts as timed out. When
                // something was gathered, it is returned as a partial page, and unfinished
                // partitions report how far they got.
                return gathered.Count == 0
                    ? MessageReading.Refused(ClusterErrors.TimedOut(string.Empty))
                    : MessageReading.Read(Finish(request, gathered, spans, reached));
            }

            ConsumeResult<byte[], byte[]>? result;
            try
            {
                // Each poll waits at most 200 ms, so cancellation and the budget are checked
                // regularly. With 150 ms left, the poll waits only 150 ms.
                result = consumer.Consume(budget < PollStep ? budget : PollStep);
            }
            catch (ConsumeException failure)
            {
                return MessageReading.Refused(Refusal(failure.Error));
            }

            if (result is null)
            {
                continue;
            }

            var partition = result.Partition.Value;
            // The assignment still covers a stopped partition, so the consumer can keep delivering
            // its messages. They are dropped here so that nothing beyond the limit or the span is
            // gathered.
            if (stopped.Contains(partition))
            {
                continue;
            }

            var to = spans[partition].To;
            // An end-of-partition event or an offset at or past the span's exclusive end closes
            // the partition without keeping the message. Its reach is set to the span end, so the
            // next page does not ask for this range again.
            if (result.IsPartitionEOF || result.Offset.Value >= to)
            {
                reached[partition] = to;
                stopped.Add(partition);
                continue;
            }

            gathered.Add(Read(result));
            take[partition]++;
            // Reach is the next offset to read. After offset 41 it is 42, which is where a
            // following page would start.
            reached[partition] = result.Offset.Value + 1;

            // `To` is exclusive, so the message at `To - 1` is the last in the span. For example,
            // with To = 10, offset 9 closes the partition with reach 10, and no further poll has
            // to wait for an end-of-partition event.
            if (result.Offset.Value >= to - 1)
            {
                reached[partition] = to;
                stopped.Add(partition);
            }
            else if (take[partition] >= request.Limit)
            {
                // At the limit but short of the end: there is more, and it is not fetched.
                stopped.Add(partition);
            }
        }

        return MessageReading.Read(Finish(request, gathered, spans, reached));
    }

    private static MessagesRead Finish(
        ReadRequest request,
        List<Message> gathered,
        Dictionary<int, PartitionSpan> spans,
        Dictionary<int, long> reached) =>
        request.Arrange(gathered, [.. spans.Values.Select(span => span with { Reached = reached[span.Partition] })]);

    private static Message Read(ConsumeResult<byte[], byte[]> consumed)
    {
        var message = consumed.Message;
        var (timestamp, timestampKind) = TimestampOf(message.Timestamp);

        return new Message
        {
            Partition = consumed.Partition.Value,
            Offset = consumed.Offset.Value,
            Timestamp = timestamp,
            TimestampKind = timestampKind,
            Key = MessagePayload.Of(message.Key),
            Value = MessagePayload.Of(message.Value),
            Size = new MessageSize((message.Key?.Length ?? 0L) + (message.Value?.Length ?? 0L)),
        };
    }

    /// <summary>
    /// librdkafka's own log is kept at the debug level.
    /// </summary>
    [LoggerMessage(Level = LogLevel.Debug, Message = "librdkafka reader {Facility} [{Name}]: {Line}")]
    private static partial void ReaderLogged(ILogger log, string facility, string name, string line);

    [LoggerMessage(Level = LogLevel.Debug, Message = "librdkafka reader reported {Code}: {Reason}")]
    private static partial void ReaderFailed(ILogger log, ErrorCode code, string reason);
}
