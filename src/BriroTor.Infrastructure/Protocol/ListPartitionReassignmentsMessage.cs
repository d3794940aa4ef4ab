/*
 * Asks a broker which partitions of one topic are being reassigned and turns its answer into
 * OngoingReassignment records. ListAsync picks a version both sides speak, sends the request
 * through the session's connection with Write filling the body, and hands the raw answer to Read,
 * which walks it field by field with the compact readers of KafkaWire. The only version known here
 * is flexible, so arrays and strings are compact and each structure ends in a tagged-field
 * section; Write and Read must keep that nesting in wire order.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using BriroTor.Application.Clusters;

namespace BriroTor.Infrastructure.Protocol;

/// <summary>
/// The ListPartitionReassignments messages, the reassignments that are under way.
/// </summary>
internal static class ListPartitionReassignmentsMessage
{
    /// <summary>Lists the ongoing reassignments of the partitions of a topic.</summary>
    public static async Task<IReadOnlyList<OngoingReassignment>> ListAsync(BrokerSession session, string topic, int partitions, TimeSpan timeout, CancellationToken cancellationToken)
    {
        // Choose throws ProtocolRefusal when the broker lacks the API or no version overlaps;
        // because only version 0 is known, a successful call always yields 0.
        short version = ProtocolVersions.Choose(session.Versions, KafkaApi.ListPartitionReassignments);

        ReadOnlyMemory<byte> answer = await session.Connection.SendAsync(
            KafkaApi.ListPartitionReassignments,
            version,
            body => Write(body, topic, partitions, timeout),
            cancellationToken).ConfigureAwait(false);

        return Read(answer);
    }

    private static void Write(IBufferWriter<byte> body, string topic, int partitions, TimeSpan timeout)
    {
        // TotalMilliseconds is a double, so it is capped at int.MaxValue before the cast to keep a
        // very long timeout from overflowing the INT32.
        KafkaWire.WriteInt32(body, (int)Math.Min(int.MaxValue, timeout.TotalMilliseconds));

        // One topic and each of its partitions by number.
        KafkaWire.WriteCompactArrayCount(body, 1);
        KafkaWire.WriteCompactString(body, topic);
        // Partitions are sent as 0 to partitions-1, so the count must match the topic; with 0 an
        // empty, non-null array is written.
        KafkaWire.WriteCompactArrayCount(body, partitions);
        for (int partition = 0; partition < partitions; partition++)
        {
            KafkaWire.WriteInt32(body, partition);
        }

        // This section closes the topic entry and the next one closes the whole request; dropping
        // either shifts every later byte.
        KafkaWire.WriteEmptyTaggedFields(body);

        KafkaWire.WriteEmptyTaggedFields(body);
    }

    private static List<OngoingReassignment> Read(ReadOnlyMemory<byte> answer)
    {
        var reader = new SequenceReader<byte>(new ReadOnlySequence<byte>(answer));

        // The throttle time.
        KafkaWire.ReadInt32(ref reader);

        // The top-level error and its message come before any topic, so they are checked before
        // the list is built.
        short error = KafkaWire.ReadInt16(ref reader);
        string? explanation = KafkaWire.ReadCompactNullableString(ref reader);
        KafkaErrorCodes.ThrowIfError(error, explanation, KafkaApi.ListPartitionReassignments);

        var ongoing = new List<OngoingReassignment>();

        // A null topics array counts as no topics, giving an empty list.
        int topics = KafkaWire.ReadCompactArrayCount(ref reader) ?? 0;
        for (int i = 0; i < topics; i++)
        {
            string topic = KafkaWire.ReadCompactString(ref reader);

            int partitions = KafkaWire.ReadCompactArrayCount(ref reader) ?? 0;
            for (int j = 0; j < partitions; j++)
            {
                int partition = KafkaWire.ReadInt32(ref reader);

                // Replicas, the ones being added and the ones being removed.
                int[] replicas = ReadBrokers(ref reader);
                int[] adding = ReadBrokers(ref reader);
                int[] removing = ReadBrokers(ref reader);

                // Each partition entry ends in its own tagged fields, which are skipped so the
                // next partition starts at the right byte.
                KafkaWire.SkipTaggedFields(ref reader);

                ongoing.Add(new OngoingReassignment
                {
                    Topic = topic,
                    Partition = partition,
                    Replicas = replicas,
                    Adding = adding,
                    Removing = removing,
                });
            }

            KafkaWire.SkipTaggedFields(ref reader);
        }

        KafkaWire.SkipTaggedFields(ref reader);

        return ongoing;
    }

    private static int[] ReadBrokers(ref SequenceReader<byte> reader)
    {
        // A null broker array becomes an empty one, so the records built here never hold null
        // arrays.
        int count = KafkaWire.ReadCompactArrayCount(ref reader) ?? 0;
        var brokers = new int[count];
        for (int i = 0; i < count; i++)
        {
            brokers[i] = KafkaWire.ReadInt32(ref reader);
        }

        return brokers;
    }
}
