using System.Diagnostics;
using System.Runtime.CompilerServices;
using Confluent.Kafka;
using BriroTor.Application.Clusters;
using BriroTor.Application.Topics;
using BriroTor.Domain.Clusters;
using BriroTor.Domain.Topics;

namespace BriroTor.Infrastructure.Kafka;

// Copies the recorded offset range of every partition into the same partition of the copy's
// target, in batches of at most BatchSize messages. Each batch is read and produced on a
// thread-pool thread and flushed before the copier reports progress.
internal sealed class KafkaTopicCopier(KafkaMessageReader reader, TimeSpan idle, TimeSpan settle)
{
    public const int BatchSize = 500;

    // Between consume polls, so a caller that cancels is heard within this.
    private static readonly TimeSpan PollStep = TimeSpan.FromMilliseconds(200);

    public async IAsyncEnumerable<CopyProgress> CopyAsync(
        ClusterAccess access,
        TopicCopy copy,
        IReadOnlyList<PartitionState> partitions,
        IProducer<byte[], byte[]> producer,
        [EnumeratorCancellation] CancellationToken cancellationToken)
    {
        // Sorted so that progress and the counters array both follow partition number order, and
        // index matches counters.
        List<PartitionState> ordered = [.. partitions.OrderBy(partition => partition.Number)];
        // Copied starts at zero; the approximate count is only a total for progress display.
        PartitionCopy[] counters = [.. ordered.Select(partition => PartitionCopy.Of(partition.Number, 0, partition.ApproximateMessages))];

        if (ordered.Count == 0)
        {
            // With no partitions the copy is done at once and no consumer is created.
            yield return CopyProgress.Done(counters);
            yield break;
        }

        // The first Copying report comes before the consumer exists, so the caller sees progress
        // immediately.
        yield return CopyProgress.Copying(ordered[0].Number, counters.ToArray());

        // One consumer, assigned and unassigned per partition, created on a thread-pool thread.
        IConsumer<byte[], byte[]> consumer = await Task
            .Run(() => reader.ConsumerOf(access), cancellationToken)
            .ConfigureAwait(false);

        try
        {
            for (var index = 0; index < ordered.Count; index++)
            {
                PartitionState partition = ordered[index];

                // An empty range has nothing to read, and assigning it would only wait out the
                // idle limit.
                if (partition.EndOffset <= partition.StartOffset)
                {
                    continue;
                }

                consumer.Assign(new TopicPartitionOffset(copy.Source.Value, partition.Number, partition.StartOffset));

                var ended = false;

                while (!ended)
                {
                    Batch batch = await Task
                        .Run(() => CopyBatch(consumer, producer, copy.Target, partition, cancellationToken), cancellationToken)
                        .ConfigureAwait(false);
                    // Added before the refusal check, so a refused copy still reports what was
                    // delivered.
                    counters[index] = counters[index] with { Copied = counters[index].Copied + batch.Copied };

                    if (batch.Refusal is not null)
                    {
                        yield return CopyProgress.Refused(batch.Refusal, counters.ToArray());
                        yield break;
                    }

                    // Throws here instead of yielding, so a cancelled copy ends with an exception
                    // and never reports Done.
                    if (batch.Stopped)
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                    }

                    ended = batch.Ended;

                    if (!ended)
                    {
                        yield return CopyProgress.Copying(partition.Number, counters.ToArray());
                    }
                }

                // Each partition is assigned on its own, so the next Assign starts from that
                // partition's StartOffset only.
                consumer.Unassign();

                if (index + 1 < ordered.Count)
                {
                    // Announces the next partition before its first batch, which may take up to
                    // the idle limit.
                    yield return CopyProgress.Copying(ordered[index + 1].Number, counters.ToArray());
                }
            }

            yield return CopyProgress.Done(counters.ToArray());
        }
        finally
        {
            // Runs on refusal, cancellation and early disposal of the enumerator too.
            consumer.Dispose();
        }
    }

    // Reads and produces one bounded batch of a partition, then waits for its delivery reports.
    private Batch CopyBatch(
        IConsumer<byte[], byte[]> consumer,
        IProducer<byte[], byte[]> producer,
        TopicName target,
        PartitionState partition,
        CancellationToken cancellationToken)
    {
        var destination = new TopicPartition(target.Value, partition.Number);
        long delivered = 0;
        Error? refused = null;
        var ended = false;
        var copied = 0;
        Stopwatch idleClock = Stopwatch.StartNew();

        try
        {
            while (copied < BatchSize)
            {
                cancellationToken.ThrowIfCancellationRequested();

                ConsumeResult<byte[], byte[]>? read = consumer.Consume(PollStep);

                if (read is null)
                {
                    // Nothing arrived in a whole poll step. The bound on that is the copier's
                    // idle limit, so a partition that quietly delivers nothing cannot spin.
                    if (idleClock.Elapsed > idle)
                    {
                        producer.Flush(cancellationToken);
                        // Reported as a refusal, so the copy stops with the counters it has
                        // instead of throwing.
                        return new Batch { Copied = Interlocked.Read(ref delivered), Refusal = ClusterErrors.TimedOut(string.Empty) };
                    }

                    continue;
                }

                // Stop at the recorded end offset even if the partition has grown since it was
                // recorded.
                if (read.IsPartitionEOF || read.Offset.Value >= partition.EndOffset)
                {
                    ended = true;
                    break;
                }

                // A message arrived, so the idle limit starts over.
                idleClock.Restart();

                producer.Produce(destination, Copied(read.Message), report =>
                {
                    if (report.Error.IsError)
                    {
                        // Keep the first refusal only; later error reports leave it unchanged.
                        Interlocked.CompareExchange(ref refused, report.Error, null);
                    }
                    else
                    {
                        Interlocked.Increment(ref delivered);
                    }
                });

                copied++;

                // The last recorded offset is EndOffset - 1, so this ends the partition without
                // waiting one more poll. With StartOffset 10 and EndOffset 15, the read at offset
                // 14 ends it.
                if (read.Offset.Value + 1 >= partition.EndOffset)
                {
                    ended = true;
                    break;
                }

                // Delivery reports arrive on another thread, so a refusal can show up mid-batch
                // and stops further produces.
                if (Volatile.Read(ref refused) is not null)
                {
                    break;
                }
            }
        }
        catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
        {
            // The token is already cancelled, so this flush is bounded by settle instead of
            // waiting on the token.
            producer.Flush(settle);
            return new Batch { Copied = Interlocked.Read(ref delivered), Stopped = true };
        }
        catch (ConsumeException consumeException)
        {
            producer.Flush(cancellationToken);
            return new Batch { Copied = Interlocked.Read(ref delivered), Refusal = TopicErrors.CopyFailed(consumeException.Error.Reason) };
        }
        catch (ProduceException<byte[], byte[]> produceException)
        {
            producer.Flush(cancellationToken);
            return new Batch { Copied = Interlocked.Read(ref delivered), Refusal = TopicErrors.CopyFailed(produceException.Error.Reason) };
        }

        // Waits for the delivery reports of what this batch produced.
        try
        {
            // Copied is only final once every delivery report of this batch has arrived.
            producer.Flush(cancellationToken);
        }
        catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
        {
            producer.Flush(settle);
            return new Batch { Copied = Interlocked.Read(ref delivered), Stopped = true };
        }

        Error? failure = Volatile.Read(ref refused);

        return failure is null
            ? new Batch { Copied = Interlocked.Read(ref delivered), Ended = ended }
            : new Batch { Copied = Interlocked.Read(ref delivered), Refusal = TopicErrors.CopyFailed(failure.Reason) };
    }

    // A copied message: the same key, value and headers, and the source timestamp as its
    // creation time when the source has one.
    private static Message<byte[], byte[]> Copied(Message<byte[], byte[]> read)
    {
        var headers = new Headers();

        // A message without headers is copied with an empty header set.
        foreach (IHeader header in read.Headers ?? new Headers())
        {
            headers.Add(header.Key, header.GetValueBytes());
        }

        return new Message<byte[], byte[]>
        {
            Key = read.Key,
            Value = read.Value,
            Headers = headers,
            Timestamp = read.Timestamp.Type is TimestampType.NotAvailable
                ? Timestamp.Default
                : new Timestamp(read.Timestamp.UnixTimestampMs, TimestampType.CreateTime),
        };
    }

    private sealed record Batch
    {
        // Count is delivery reports, and whether the read ran to the highwater.
        public required long Copied { get; init; }
        public bool Ended { get; init; }

        // The caller cancelled.
        public bool Stopped { get; init; }
        public Jalronor.Sdk.Domain.Error? Refusal { get; init; }
    }
}
