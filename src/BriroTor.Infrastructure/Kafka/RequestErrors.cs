/*
 * Maps Confluent client errors onto domain errors, with one method per kind of request: topic
 * creation, deletion, partition addition, leader election, purge, config description and
 * alteration, group description and deletion, and record delivery. Refusal is the shared fallback:
 * it sorts out timeouts and authorization failures and labels everything else as failed. Each
 * request-specific method first matches the codes it treats specially, then hands every other code
 * to Refusal. The client's Reason text is passed to each domain error factory, and DeletionRefusal
 * alone can return null.
 */
using Confluent.Kafka;
using Jalronor.Sdk.Domain;
using BriroTor.Domain.Clusters;
using BriroTor.Domain.Groups;
using BriroTor.Domain.Messages;
using BriroTor.Domain.Topics;
using Error = Jalronor.Sdk.Domain.Error;

namespace BriroTor.Infrastructure.Kafka;

/// <summary>
/// Translates confluent client refusals into a domain error.
/// </summary>
internal static class RequestErrors
{
    /// <summary>
    /// A general request's refusal, translated.
    /// </summary>
    public static Error Refusal(Confluent.Kafka.Error error)
    {
        // A null error throws here in every method, before any mapping, rather than producing a
        // domain error.
        ArgumentNullException.ThrowIfNull(error);

        // Both the client-side and the broker-side timeout codes give TimedOut, while topic, group
        // and cluster authorization failures give Denied.
        return error.Code switch
        {
            ErrorCode.Local_TimedOut or ErrorCode.RequestTimedOut =>
                ClusterErrors.TimedOut(error.Reason),
            ErrorCode.TopicAuthorizationFailed or ErrorCode.GroupAuthorizationFailed or ErrorCode.ClusterAuthorizationFailed =>
                ClusterErrors.Denied(error.Reason),
            _ =>
                ClusterErrors.Failed(error.Reason)
        };
    }

    /// <summary>The refusal for creating one topic on the cluster.</summary>
    public static Error CreationRefusal(Confluent.Kafka.Error error)
    {
        ArgumentNullException.ThrowIfNull(error);

        // InvalidConfig and PolicyViolation share one result here; a RequestTimedOut still reaches
        // Refusal and so becomes TimedOut.
        return error.Code switch
        {
            ErrorCode.TopicAlreadyExists => TopicErrors.AlreadyExists(error.Reason),
            ErrorCode.InvalidReplicationFactor => TopicErrors.InvalidReplicationFactor(error.Reason),
            ErrorCode.InvalidConfig or ErrorCode.PolicyViolation => TopicErrors.PolicyViolation(error.Reason),
            _ => Refusal(error)
        };
    }

    /// <summary>The refusal for deleting one topic, or <see langword="null"/> when it is no refusal at all.</summary>
    public static Error? DeletionRefusal(Confluent.Kafka.Error error)
    {
        ArgumentNullException.ThrowIfNull(error);

        // An UnknownTopicOrPart code means the topic is already absent, so it yields null, which
        // marks no refusal rather than an error.
        return error.Code switch
        {
            ErrorCode.UnknownTopicOrPart => null,
            ErrorCode.TopicDeletionDisabled => TopicErrors.DeletionDisabled(error.Reason),
            _ => Refusal(error)
        };
    }

    /// <summary>The refusal for adding partitions to one topic.</summary>
    public static Error AdditionRefusal(Confluent.Kafka.Error error)
    {
        ArgumentNullException.ThrowIfNull(error);

        // Both the broker's UnknownTopicOrPart and the client's Local_UnknownTopic mean the topic
        // no longer exists.
        return error.Code switch
        {
            ErrorCode.UnknownTopicOrPart or ErrorCode.Local_UnknownTopic => TopicErrors.Gone(error.Reason),
            ErrorCode.InvalidPartitions => TopicErrors.PartitionsInvalid(error.Reason),
            ErrorCode.PolicyViolation => TopicErrors.PolicyViolation(error.Reason),
            _ => Refusal(error)
        };
    }

    /// <summary>The refusal for electing one partition's leader.</summary>
    public static Error ElectionRefusal(Confluent.Kafka.Error error)
    {
        ArgumentNullException.ThrowIfNull(error);

        return error.Code switch
        {
            ErrorCode.UnknownTopicOrPart or ErrorCode.Local_UnknownTopic => TopicErrors.Gone(error.Reason),
            _ => Refusal(error)
        };
    }

    /// <summary>The refusal for emptying one partition.</summary>
    public static Error PurgeRefusal(Confluent.Kafka.Error error)
    {
        ArgumentNullException.ThrowIfNull(error);

        // The purge mapping also counts a missing partition as Gone, and it turns PolicyViolation
        // into PurgeNotAllowed instead of the general PolicyViolation error.
        return error.Code switch
        {
            ErrorCode.UnknownTopicOrPart or ErrorCode.Local_UnknownTopic or ErrorCode.Local_UnknownPartition =>
                TopicErrors.Gone(error.Reason),
            ErrorCode.PolicyViolation => TopicErrors.PurgeNotAllowed(error.Reason),
            _ => Refusal(error)
        };
    }

    /// <summary>The refusal for describing one topic's configuration.</summary>
    public static Error DescriptionRefusal(Confluent.Kafka.Error error)
    {
        ArgumentNullException.ThrowIfNull(error);

        return error.Code switch
        {
            ErrorCode.UnknownTopicOrPart or ErrorCode.Local_UnknownTopic => TopicErrors.Gone(error.Reason),
            _ => Refusal(error)
        };
    }

    /// <summary>The refusal for altering one topic's configuration.</summary>
    public static Error AlterationRefusal(Confluent.Kafka.Error error)
    {
        ArgumentNullException.ThrowIfNull(error);

        // InvalidRequest joins the config errors here; Local_UnknownTopic is not matched, so it
        // falls through to Refusal and becomes Failed.
        return error.Code switch
        {
            ErrorCode.PolicyViolation or ErrorCode.InvalidConfig or ErrorCode.InvalidRequest =>
                TopicErrors.ConfigInvalid(error.Reason),
            ErrorCode.UnknownTopicOrPart => TopicErrors.Gone(error.Reason),
            _ => Refusal(error)
        };
    }

    /// <summary>The refusal for describing one group.</summary>
    public static Error GroupRefusal(Confluent.Kafka.Error error)
    {
        ArgumentNullException.ThrowIfNull(error);

        return error.Code switch
        {
            ErrorCode.GroupIdNotFound => GroupErrors.Gone(error.Reason),
            _ => Refusal(error)
        };
    }

    /// <summary>The refusal for deleting one group.</summary>
    public static Error GroupDeletionRefusal(Confluent.Kafka.Error error)
    {
        ArgumentNullException.ThrowIfNull(error);

        // A group that still has members gives NotEmpty, and an unknown group id gives Gone,
        // matching GroupRefusal.
        return error.Code switch
        {
            ErrorCode.NonEmptyGroup => GroupErrors.NotEmpty(error.Reason),
            ErrorCode.GroupIdNotFound => GroupErrors.Gone(error.Reason),
            _ => Refusal(error)
        };
    }

    /// <summary>The refusal for delivering one record.</summary>
    public static Error ProductionRefusal(Confluent.Kafka.Error error)
    {
        ArgumentNullException.ThrowIfNull(error);

        // Local_MsgTimedOut is not one of the timeout codes Refusal checks, so it is mapped
        // explicitly here; without this case an expired delivery would come back as Failed instead
        // of TimedOut.
        return error.Code switch
        {
            ErrorCode.Local_MsgTimedOut => ClusterErrors.TimedOut(error.Reason),
            ErrorCode.UnknownTopicOrPart => MessageErrors.TopicGone(error.Reason),
            ErrorCode.Local_UnknownTopic => MessageErrors.TopicGone(error.Reason),
            ErrorCode.Local_UnknownPartition => MessageErrors.TopicGone(error.Reason),
            ErrorCode.MsgSizeTooLarge => MessageErrors.TooLarge(error.Reason),
            _ => Refusal(error)
        };
    }
}
