namespace BriroTor.Domain.Topics;

/// <summary>
/// How much of one partition a move has written so far.
/// </summary>
public sealed record PartitionCopy
{
    /// <summary>The partition's ordinal within the topic.</summary>
    public required int Partition
    {
        get;

        init;
    }

    /// <summary>Bytes written into the destination so far.</summary>
    public required long Copied
    {
        get;

        init;
    }

    /// <summary>The bytes the move set out to write for this partition.</summary>
    public required long Total
    {
        get;

        init;
    }

    /// <summary>Mints a report of <paramref name="copied"/> of <paramref name="total"/> bytes for <paramref name="partition"/>.</summary>
    public static PartitionCopy Of(int partition, long copied, long total)
    {
        // Zero passes all three checks. For example, Of(2, 512, 2048) reports a quarter of
        // partition 2 copied, and Of(0, 0, 0) reports an empty partition.
        ArgumentOutOfRangeException.ThrowIfNegative(partition);
        ArgumentOutOfRangeException.ThrowIfNegative(copied);
        ArgumentOutOfRangeException.ThrowIfNegative(total);

        return new()
        {
            Partition = partition,
            Copied = copied,
            Total = total
        };
    }
}
