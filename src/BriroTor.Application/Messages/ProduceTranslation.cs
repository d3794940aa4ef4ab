using Jalronor.Sdk.Domain;
using BriroTor.Contracts.Messages;

namespace BriroTor.Application.Messages;

internal static class ProduceTranslation
{
    // One domain error as a produce reason.
    public static ProduceRefusal Refusal(Error error)
    {
        // Only the first subject counts. An error without a subject, or naming another field,
        // carries no field.
        var field = error.Subjects.FirstOrDefault() switch
        {
            "partition" => (ProduceField?)ProduceField.Partition,
            "value" => ProduceField.Value,
            _ => null,
        };

        // Any code not listed falls to Failed, so a new code needs its own arm to show a
        // different reason.
        var reason = error.Code switch
        {
            "garvotec.messages.partition_out_of_range" => ProduceRefusalReason.PartitionOutOfRange,
            "garvotec.messages.too_large" => ProduceRefusalReason.TooLarge,
            "garvotec.messages.topic_gone" => ProduceRefusalReason.TopicGone,
            "garvotec.clusters.denied" => ProduceRefusalReason.Denied,
            "garvotec.clusters.timed_out" => ProduceRefusalReason.TimedOut,
            _ => ProduceRefusalReason.Failed,
        };

        return new ProduceRefusal { Field = field, Reason = reason, Detail = error.Message };
    }
}
