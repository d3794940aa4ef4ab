using System.Text;
using BriroTor.Domain.Topics;
using Jalronor.Sdk.Domain;

namespace BriroTor.Domain.Messages;

/// <summary>
/// A message waiting to be produced, as it is typed in the editor. An empty key
/// is stored as no key at all.
/// </summary>
public sealed record OutgoingMessage
{
    /// <summary>The largest key and value together, in bytes.</summary>
    public const int MaximumBytes = 1024 * 1024;

    private OutgoingMessage(TopicName topic, int? partition, string key, string value)
    {
        Topic = topic;
        Partition = partition;
        Key = key;
        Value = value;
    }

    public TopicName Topic { get; }
    public int? Partition { get; }
    public string Key { get; }
    public string Value { get; }

    /// <summary>
    /// Without a partition the choice is left to the broker.
    /// </summary>
    public static bool TryCreate(
        TopicName topic, int partitions, int? partition, string? key, string value,
        [System.Diagnostics.CodeAnalysis.NotNullWhen(true)] out OutgoingMessage? message,
        out IReadOnlyList<Error> errors)
    {
        ArgumentNullException.ThrowIfNull(topic);

        var problems = new List<Error>();
        // Null and "" both become no key.
        var normalizedKey = string.IsNullOrEmpty(key) ? null : key;
        var normalizedValue = value ?? string.Empty;

        // A chosen partition must lie in 0 to partitions - 1; with none chosen the check is
        // skipped.
        if (partition is int chosen && (chosen < 0 || chosen >= partitions))
        {
            problems.Add(MessageErrors.PartitionOutOfRange(partitions));
        }

        // Summed as long so two large counts cannot overflow; a 10-byte key with a 1,048,570-byte
        // value gives 1,048,580, over the limit.
        var size = (long)Encoding.UTF8.GetByteCount(normalizedKey ?? string.Empty)
            + Encoding.UTF8.GetByteCount(normalizedValue);
        if (size > MaximumBytes)
        {
            problems.Add(MessageErrors.TooLarge());
        }

        // All problems are reported at once; errors is empty on success.
        errors = problems;
        message = problems.Count == 0
            ? new OutgoingMessage(topic, partition, normalizedKey, normalizedValue)
            : null;
        return message is not null;
    }
}
