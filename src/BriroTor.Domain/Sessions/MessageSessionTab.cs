using System;
using System.Globalization;

namespace BriroTor.Domain.Sessions;

/// <summary>
/// The session of the reading of one message.
/// </summary>
public sealed record MessageSessionTab : SessionTab
{
    /// <summary>
    /// Key joins topic, partition and offset with colons in invariant culture. For example, orders,
    /// 3 and 42 give "orders:3:42".
    /// </summary>
    private readonly string topic;
    private readonly int partition;
    private readonly long offset;

    /// <summary>
    /// Gets the topic the message is in.
    /// </summary>
    /// <value>The topic itself.</value>
    public required string Topic { get => topic; init => topic = Named(value, nameof(Topic)); }

    /// <summary>
    /// Gets the partition of the message, together with <see cref="Offset"/> telling it apart from any
    /// other.
    /// </summary>
    /// <value>The partition.</value>
    public required int Partition
    {
        get => partition;
        init
        {
            // A negative partition throws before the field is set, so a tab never holds one.
            ArgumentOutOfRangeException.ThrowIfNegative(value, nameof(Partition));
            partition = value;
        }
    }

    /// <summary>
    /// Gets the offset of the message in its partition.
    /// </summary>
    /// <value>The offset, by which the reading re-addresses the message.</value>
    public required long Offset
    {
        get => offset;
        init
        {
            // The same rule holds here: a negative offset throws, and the field keeps its default.
            ArgumentOutOfRangeException.ThrowIfNegative(value, nameof(Offset));
            offset = value;
        }
    }

    /// <summary>
    /// Gets the key of a tab of a message.
    /// </summary>
    /// <value>The topic, partition and offset.</value>
    public override string Key =>
        $"{Topic}:{Partition.ToString(CultureInfo.InvariantCulture)}:{Offset.ToString(CultureInfo.InvariantCulture)}";
}
