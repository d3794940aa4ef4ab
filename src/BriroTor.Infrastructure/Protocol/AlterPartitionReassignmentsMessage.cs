/*
 * Sends an AlterPartitionReassignments request over a broker session and turns the reply into one
 * answer per partition. AlterAsync picks a version from the session's negotiated versions, hands
 * Write to the connection as the body callback, then parses the returned bytes with Read. Write
 * groups the changes by topic using ordinal comparison. Read throws on a request-wide error but
 * keeps each partition's error as that partition's refusal.
 */
using System.Buffers;
using BriroTor.Application.Clusters;

namespace BriroTor.Infrastructure.Protocol;

/// <summary>The AlterPartitionReassignments exchange – API 45, at the version both sides speak.
/// Moving a partition names its <i>complete</i> replica set: the replicas it should end on, leader first; a
/// missing set cancels the move. Each partition is answered on its own, so a move the broker turns away comes
/// back as that partition's refusal without failing the moves beside it.</summary>
internal static class AlterPartitionReassignmentsMessage
{
    /// <summary>Moves and cancels the named partitions; the answer past every error.</summary>
    public static async Task<IReadOnlyList<ReplicaChangeAnswered>> AlterAsync(
        BrokerSession session, IReadOnlyList<ReplicaChange> changes, TimeSpan timeout,
        CancellationToken cancellationToken)
    {
        var version = ProtocolVersions.Choose(session.Versions, KafkaApi.AlterPartitionReassignments);
        var answer =
            await session.Connection
                .SendAsync(KafkaApi.AlterPartitionReassignments, version, body => Write(body, changes, timeout),
                           cancellationToken)
                .ConfigureAwait(false);

        return Read(answer);
    }

    // --- encode -------------------------------------------------------------------------------------------

    private static void Write(
        IBufferWriter<byte> body, IReadOnlyList<ReplicaChange> changes, TimeSpan timeout)
    {
        // The timeout is sent as whole milliseconds and capped at int.MaxValue. For example, 30
        // seconds is written as 30000, and anything over about 24.8 days becomes 2147483647.
        KafkaWire.WriteInt32(body, (int)Math.Min(int.MaxValue, timeout.TotalMilliseconds));
        // The count must equal the number of topic entries written below. Both places use the same
        // ordinal grouping, so they agree, and topics follow the order in which each first
        // appears.
        KafkaWire.WriteCompactArrayCount(body,
            changes.GroupBy(change => change.Topic, StringComparer.Ordinal).ToList().Count);
        foreach (var topic in changes.GroupBy(change => change.Topic, StringComparer.Ordinal).ToList())
        {
            KafkaWire.WriteCompactString(body, topic.Key);
            KafkaWire.WriteCompactArrayCount(body, topic.Count());
            foreach (var change in topic)
            {
                KafkaWire.WriteInt32(body, change.Partition);
                // A null Replicas is passed on as a null count, and the loop below then writes no
                // ids.
                KafkaWire.WriteCompactArrayCount(body, change.Replicas?.Count);
                foreach (var replica in change.Replicas ?? [])
                {
                    KafkaWire.WriteInt32(body, replica);
                }
                // Each partition, each topic and the request as a whole ends with its own empty
                // tag buffer.
                KafkaWire.WriteEmptyTaggedFields(body);
            }
            KafkaWire.WriteEmptyTaggedFields(body);
        }
        KafkaWire.WriteEmptyTaggedFields(body);
    }

    // --- decode -------------------------------------------------------------------------------------------

    private static List<ReplicaChangeAnswered> Read(ReadOnlyMemory<byte> answer)
    {
        var reader = new SequenceReader<byte>(new ReadOnlySequence<byte>(answer));

        // The throttle time is read only to move past it.
        KafkaWire.ReadInt32(ref reader);                                    // throttle time
        var erroredCode = KafkaWire.ReadInt16(ref reader);
        var erroredDetail = KafkaWire.ReadCompactNullableString(ref reader);
        // A request-wide error throws here, before any partition is read.
        KafkaErrorCodes.ThrowIfError(erroredCode, erroredDetail, KafkaApi.AlterPartitionReassignments);

        var results = new List<ReplicaChangeAnswered>();
        // A null topic array counts as zero topics, so the result is an empty list.
        var topics = KafkaWire.ReadCompactArrayCount(ref reader).GetValueOrDefault();
        for (var t = 0; t < topics; t++)
        {
            var topic = KafkaWire.ReadCompactString(ref reader);
            var partitions = KafkaWire.ReadCompactArrayCount(ref reader).GetValueOrDefault();
            for (var p = 0; p < partitions; p++)
            {
                var partition = KafkaWire.ReadInt32(ref reader);
                var code = KafkaWire.ReadInt16(ref reader);
                var detail = KafkaWire.ReadCompactNullableString(ref reader);
                // Skipping the tags keeps the reader aligned on the start of the next partition.
                KafkaWire.SkipTaggedFields(ref reader);

                // Error code None leaves Refusal null. Any other code becomes a refusal that
                // carries the broker's detail text.
                results.Add(new ReplicaChangeAnswered
                {
                    Topic = topic,
                    Partition = partition,
                    Refusal = code == KafkaErrorCodes.None ? null : KafkaErrorCodes.Said(code, detail),
                });
            }
            KafkaWire.SkipTaggedFields(ref reader);
        }

        KafkaWire.SkipTaggedFields(ref reader);
        return results;
    }
}
