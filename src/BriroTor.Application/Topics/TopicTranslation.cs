/*
 * Turns topic errors into the TopicRefusal records the view renders. IsOfATopic lets callers check
 * whether an error belongs here by an ordinal, case-sensitive prefix test, so a code written as
 * GARVOTEC.TOPICS.x does not match. Refusal then matches the full code exactly and picks the input
 * field to flag: name, partitions, replication factor, a retention setting, min in-sync replicas,
 * other configs or replicas. Depending on the code, the detail it attaches is empty, the error's
 * message, or taken from the error's subjects.
 */
using Jalronor.Sdk.Domain;

using BriroTor.Contracts.Topics;

namespace BriroTor.Application.Topics;

/// <summary>The translation between a topic error and the refusal the view shows.</summary>
internal static class TopicTranslation
{
    /// <summary>Whether an error is a refusal of a topic.</summary>
    public static bool IsOfATopic(Error error) =>
        error.Code.StartsWith("garvotec.topics.", StringComparison.Ordinal);

    /// <summary>The refusal with the structure the view renders.</summary>
    public static TopicRefusal Refusal(Error error) =>
        error.Code switch
        {
            "garvotec.topics.name_required" =>
                On(TopicField.Name, TopicRefusalReason.NameRequired),
            "garvotec.topics.name_too_long" =>
                On(TopicField.Name, TopicRefusalReason.NameTooLong),
            "garvotec.topics.name_invalid" =>
                On(TopicField.Name, TopicRefusalReason.NameInvalid),
            "garvotec.topics.name_reserved" =>
                On(TopicField.Name, TopicRefusalReason.NameReserved),
            "garvotec.topics.already_exists" =>
                On(TopicField.Name, TopicRefusalReason.AlreadyExists, error.Message),
            "garvotec.topics.collides" =>
                On(TopicField.Name, TopicRefusalReason.Collides, error.Subjects.Skip(1).FirstOrDefault() ?? string.Empty),
            "garvotec.topics.partitions_out_of_range" =>
                On(TopicField.Partitions, TopicRefusalReason.PartitionsOutOfRange),
            "garvotec.topics.partitions_not_increased" =>
                On(TopicField.Partitions, TopicRefusalReason.PartitionsNotIncreased, error.Subjects.Skip(1).FirstOrDefault() ?? string.Empty),
            "garvotec.topics.partitions_invalid" =>
                On(TopicField.Partitions, TopicRefusalReason.PartitionsInvalid, error.Message),
            "garvotec.topics.replication_out_of_range" =>
                On(TopicField.ReplicationFactor, TopicRefusalReason.ReplicationOutOfRange),
            "garvotec.topics.invalid_replication_factor" =>
                On(TopicField.ReplicationFactor, TopicRefusalReason.InvalidReplicationFactor, error.Message),
            "garvotec.topics.retention_invalid" =>
                On(RetentionField(error), TopicRefusalReason.RetentionInvalid),
            "garvotec.topics.min_insync_out_of_range" =>
                On(TopicField.MinInSyncReplicas, TopicRefusalReason.MinInSyncOutOfRange, error.Subjects.Skip(1).FirstOrDefault() ?? string.Empty),
            "garvotec.topics.config_line_invalid" =>
                On(TopicField.OtherConfigs, TopicRefusalReason.ConfigLineInvalid, error.Subjects.Skip(1).FirstOrDefault() ?? string.Empty),
            "garvotec.topics.config_duplicated" =>
                On(TopicField.OtherConfigs, TopicRefusalReason.ConfigDuplicated, error.Subjects.Skip(1).FirstOrDefault() ?? string.Empty),
            "garvotec.topics.policy_violation" =>
                On(null, TopicRefusalReason.PolicyViolation, error.Message),
            "garvotec.topics.internal" =>
                On(null, TopicRefusalReason.Internal),
            "garvotec.topics.deletion_disabled" =>
                On(null, TopicRefusalReason.DeletionDisabled, error.Message),
            "garvotec.topics.purge_not_allowed" =>
                On(null, TopicRefusalReason.PurgeNotAllowed, error.Message),
            "garvotec.topics.gone" =>
                On(null, TopicRefusalReason.Gone, error.Message),
            "garvotec.topics.config_invalid" =>
                On(null, TopicRefusalReason.ConfigInvalid, error.Message),
            "garvotec.topics.config_read_only" =>
                On(null, TopicRefusalReason.ConfigReadOnly),
            "garvotec.topics.config_too_long" =>
                On(null, TopicRefusalReason.ConfigTooLong),
            "garvotec.topics.copy_failed" =>
                On(null, TopicRefusalReason.CopyFailed, error.Message),
            "garvotec.topics.replica_duplicated" =>
                On(TopicField.Replicas, TopicRefusalReason.ReplicaDuplicated, error.Subjects.Skip(1).FirstOrDefault() ?? string.Empty),
            "garvotec.topics.broker_unknown" =>
                On(TopicField.Replicas, TopicRefusalReason.BrokerUnknown, error.Subjects.Skip(1).FirstOrDefault() ?? string.Empty),
            "garvotec.topics.replicas_empty" =>
                On(TopicField.Replicas, TopicRefusalReason.ReplicasEmpty),
            _ => throw new ArgumentOutOfRangeException(nameof(error), error.Code, "The error is not a refusal of a topic."),
        };

    /// <summary>
    /// retention_invalid is the only code whose field is chosen from the subjects. If any subject
    /// equals retention.bytes exactly, the refusal points at RetentionBytes. In every other case it
    /// points at RetentionMs, including when Subjects is empty or names another key. For example,
    /// subjects [orders, retention.bytes] give RetentionBytes, while [orders, retention.ms] give
    /// RetentionMs.
    /// </summary>
    private static TopicField RetentionField(Error error) =>
        error.Subjects.Contains("retention.bytes") ? TopicField.RetentionBytes : TopicField.RetentionMs;

    /// <summary>
    /// A null field means the refusal is not tied to one input. Where the detail comes from
    /// Subjects, the second subject is used, and an empty string when there are fewer than two.
    /// Refusal throws ArgumentOutOfRangeException for any code it does not list, including codes
    /// that pass IsOfATopic, so each new garvotec.topics. code needs its own case.
    /// </summary>
    private static TopicRefusal On(TopicField? field, TopicRefusalReason reason, string detail = "") =>
        new() { Field = field, Reason = reason, Detail = detail };
}
