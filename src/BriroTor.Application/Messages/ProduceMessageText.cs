using Jalronor.Sdk.Domain;
using BriroTor.Contracts.Messages;
using BriroTor.Domain.Messages;
using BriroTor.Domain.Topics;
using System.Globalization;

namespace BriroTor.Application.Messages;

/// <summary>
/// Turns a produce form's text into refusals — the same rules the produce
/// handler applies.
/// </summary>
public static class ProduceMessageText
{
    // Every refusal the given text draws. `read` is what the form reads as the
    // partition when it can be.
    public static IReadOnlyList<ProduceRefusal> Refusals(
        string topic, int partitions, string? partition, string? key, string? value, out int? read)
    {
        read = null;
        var refusals = new List<ProduceRefusal>();

        // A blank partition means none was chosen, not a refusal.
        if (!string.IsNullOrWhiteSpace(partition))
        {
            // NumberStyles.None allows digits only, so "-1", "+2", "1,000" and values past int
            // range are refused as out of range. Trim drops surrounding spaces, which None would
            // reject.
            if (int.TryParse(partition.Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out var number))
                read = number;
            else
                refusals.Add(
                    ProduceTranslation.Refusal(MessageErrors.PartitionOutOfRange(partitions)));
        }

        // Without a valid name, only a partition refusal can be returned.
        if (!TopicName.TryParse(topic, out var name, out var nameError))
            return refusals;

        // An unparsed partition leaves read null, so the rest is checked as if none were given.
        OutgoingMessage.TryCreate(name, partitions, read, key, value, out _, out var errors);
        refusals.AddRange(errors.Select(ProduceTranslation.Refusal));

        // A refused partition reads no partition, as the form would read none.
        if (refusals.Count > 0 && refusals[0].Field == ProduceField.Partition)
            read = null;

        return refusals;
    }
}
