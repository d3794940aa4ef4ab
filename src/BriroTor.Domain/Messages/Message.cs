using System;

namespace BriroTor.Domain.Messages;

/// <summary>
/// A message of a topic: where it sits, when it was produced, its key, its value, and its footprint on
/// the broker.
/// </summary>
/// <remarks>
/// A tombstone has a <see cref="Value"/> whose <see cref="MessagePayload.Kind"/> is
/// <see cref="PayloadKind.Null"/> - not an empty value.
/// </remarks>
public sealed record Message
{
    /// <inheritdoc cref="MessageAddress.Partition"/>
    public required int Partition { get; init; }

    /// <inheritdoc cref="MessageAddress.Offset"/>
    public required long Offset { get; init; }

    /// <summary>
    /// Gets when a message was produced, as the producer has said.
    /// </summary>
    /// <value>When, in UTC - or none when no timestamp arrived.</value>
    /// <remarks>
    /// What matters for a message is when it was <em>produced</em>, so this is the producer's timestamp
    /// and not the log append time.
    /// A topic configured with append time is the exception: its timestamp is when the broker has appended it.
    /// A retried message keeps the timestamp of its first attempt, which can predate the messages around it.
    /// </remarks>
    public required DateTimeOffset? Timestamp { get; init; }

    /// <summary>
    /// Gets who has set <see cref="Timestamp"/>, and whether its value is the one chosen.
    /// </summary>
    /// <value>How the timestamp was obtained.</value>
    public required TimestampKind TimestampKind { get; init; }

    /// <summary>
    /// Gets the key of the message.
    /// </summary>
    public required MessagePayload Key { get; init; }

    /// <summary>
    /// Gets the value of the message.
    /// </summary>
    public required MessagePayload Value { get; init; }

    /// <summary>
    /// Gets its footprint on the broker, of the message as it stays.
    /// </summary>
    public required MessageSize Size { get; init; }
}
