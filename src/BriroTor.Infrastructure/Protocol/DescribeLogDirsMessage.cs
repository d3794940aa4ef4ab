/*
 * Asks one broker how its log directories stand and turns the reply into a BrokerLogDirs record.
 * DescribeAsync picks the request version from what the session negotiated, derives the flexible
 * flag from that version, sends the body that Write builds, and hands the raw answer to Read.
 * Write and Read both key off that one flexible flag, which chooses between compact and classic
 * counts and strings and turns tagged-field sections on or off. Only a request-wide error throws;
 * each directory's own error code is kept in its record.
 */
using System.Buffers;
using BriroTor.Application.Clusters;
using BriroTor.Domain.Clusters;

namespace BriroTor.Infrastructure.Protocol;

/// <summary>DescribeLogDirs: where each directory on this broker stands — how many bytes it holds, how many more fit, and which partitions it holds and how far behind each is.</summary>
internal static class DescribeLogDirsMessage
{
    /// <summary>Every directory the broker answers for, asked of the broker this session dialled.</summary>
    public static async Task<BrokerLogDirs> DescribeAsync(BrokerSession session, IReadOnlyList<(string Name, int PartitionCount)>? topics, CancellationToken cancellationToken)
    {
        short version = ProtocolVersions.Choose(session.Versions, KafkaApi.DescribeLogDirs);
        // The flag must come from the same version that is sent, because it fixes the layout both
        // of the request and of the answer Read parses.
        bool flexible = ProtocolVersions.IsFlexible(KafkaApi.DescribeLogDirs, version);
        ReadOnlyMemory<byte> answer = await session.Connection.SendAsync(KafkaApi.DescribeLogDirs, version,
            body => Write(body, topics, flexible), cancellationToken).ConfigureAwait(false);

        // The broker id comes from the session's negotiated versions, not from the answer.
        return Read(answer, version, flexible, session.Versions.BrokerId);
    }

    /// <summary>The topics asked of, each with every partition index from zero up to its partition count. No topic list at all asks about every topic.</summary>
    private static void Write(IBufferWriter<byte> body, IReadOnlyList<(string Name, int PartitionCount)>? topics, bool flexible)
    {
        // A null topic list passes a null count, and the loop below then runs over an empty list,
        // so no topic entries follow.
        WriteCount(body, topics?.Count, flexible);
        foreach ((string name, int count) in topics ?? [])
        {
            if (flexible)
                KafkaWire.WriteCompactString(body, name);
            else
                KafkaWire.WriteString(body, name);

            WriteCount(body, count, flexible);

            // Every index below the count is listed, for example a count of 3 writes 0, 1 and 2.
            for (int partition = 0; partition < count; partition++)
                KafkaWire.WriteInt32(body, partition);

            if (flexible)
                KafkaWire.WriteEmptyTaggedFields(body);
        }

        if (flexible)
            KafkaWire.WriteEmptyTaggedFields(body);
    }

    private static BrokerLogDirs Read(ReadOnlyMemory<byte> answer, short version, bool flexible, int brokerId)
    {
        SequenceReader<byte> reader = new(new ReadOnlySequence<byte>(answer));
        // The throttle time is read only to move the reader past it.
        KafkaWire.ReadInt32(ref reader); // throttle

        // From version 3 the answer carries an error code for the request as a whole.
        if (version >= 3)
        {
            short code = KafkaWire.ReadInt16(ref reader);
            // An authorisation failure is raised as a denial; any other non-zero code is raised as
            // a general failure.
            if (code == KafkaErrorCodes.ClusterAuthorizationFailed)
                throw new ProtocolRefusal(ClusterErrors.Denied(KafkaErrorCodes.NameOf(code)));
            if (code != KafkaErrorCodes.None)
                throw new ProtocolRefusal(ClusterErrors.Failed($"The broker answered {nameof(KafkaApi.DescribeLogDirs)} with {KafkaErrorCodes.NameOf(code)}."));
        }

        // A null directory array reads as zero, giving an empty directory list.
        int count = ReadCount(ref reader, flexible);
        List<LogDir> dirs = new(count);
        for (int index = 0; index < count; index++)
        {
            // A per-directory error is stored on the LogDir and never thrown, so other directories
            // still come back.
            short code = KafkaWire.ReadInt16(ref reader);
            string path = ReadString(ref reader, flexible);

            List<LogDirPartition> partitions = [];
            int topicCount = ReadCount(ref reader, flexible);
            for (int topic = 0; topic < topicCount; topic++)
            {
                string name = ReadString(ref reader, flexible);
                int partitionCount = ReadCount(ref reader, flexible);
                for (int partition = 0; partition < partitionCount; partition++)
                {
                    // Object initialisers run in written order, so these reads follow the wire
                    // order: partition, size, lag, future flag.
                    partitions.Add(new LogDirPartition
                    {
                        Topic = name,
                        Partition = KafkaWire.ReadInt32(ref reader),
                        Size = KafkaWire.ReadInt64(ref reader),
                        OffsetLag = KafkaWire.ReadInt64(ref reader),
                        IsFuture = KafkaWire.ReadBoolean(ref reader),
                    });
                    // In flexible versions each partition, topic, directory and the whole answer
                    // end with tagged fields, which are skipped at each level.
                    SkipTags(ref reader, flexible);
                }
                SkipTags(ref reader, flexible);
            }

            long? usable = null, total = null;
            if (version >= 4)
            {
                // Total is read before usable, matching the wire order; a reported -1 becomes
                // null.
                total = Known(KafkaWire.ReadInt64(ref reader));
                usable = Known(KafkaWire.ReadInt64(ref reader));
            }
            SkipTags(ref reader, flexible);

            dirs.Add(new LogDir
            {
                Path = path,
                ErrorCode = code,
                TotalBytes = total,
                UsableBytes = usable,
                Partitions = partitions,
            });
        }
        SkipTags(ref reader, flexible);

        return new BrokerLogDirs { BrokerId = brokerId, Dirs = dirs };
    }

    /// <summary>A negative figure means the broker did not report it.</summary>
    private static long? Known(long bytes) => bytes >= 0 ? bytes : null;

    private static void WriteCount(IBufferWriter<byte> body, int? count, bool flexible)
    {
        if (flexible)
            KafkaWire.WriteCompactArrayCount(body, count);
        else
            KafkaWire.WriteArrayCount(body, count);
    }

    /// <summary>
    /// GetValueOrDefault maps a null array count to zero.
    /// </summary>
    private static int ReadCount(ref SequenceReader<byte> reader, bool flexible) =>
        (flexible ? KafkaWire.ReadCompactArrayCount(ref reader) : KafkaWire.ReadArrayCount(ref reader)).GetValueOrDefault();

    /// <summary>
    /// The null-forgiving operator suppresses the warning without any check, so a null string from
    /// the wire is passed on as null.
    /// </summary>
    private static string ReadString(ref SequenceReader<byte> reader, bool flexible) =>
        flexible ? KafkaWire.ReadCompactString(ref reader)! : KafkaWire.ReadString(ref reader)!;

    private static void SkipTags(ref SequenceReader<byte> reader, bool flexible)
    {
        if (flexible)
            KafkaWire.SkipTaggedFields(ref reader);
    }
}
