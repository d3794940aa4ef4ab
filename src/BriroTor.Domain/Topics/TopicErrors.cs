/*
 * Builds the Error values reported when a topic is created or changed, each carrying one of the
 * code constants and, where it concerns a form field, that field's name as its first subject. Most
 * factories with a single subject go through the private helper On, which sets the subjects to
 * just the field. The broker, partition-count, min-insync, config-line and config-name errors add
 * a second subject holding the offending value, with integers written in the invariant culture.
 * The factories from PolicyViolation onward set no Subjects, so their errors point at no field.
 */
using System.Globalization;
using Jalronor.Sdk.Domain;

namespace BriroTor.Domain.Topics;

/// <summary>
/// The errors for creating and changing topics. Each error has its own code and, where
/// it concerns a form field, names that field as its subject.
/// </summary>
public static class TopicErrors
{
    /// <summary>
    /// Field names used as the first subject of an error, so a form can match the error to its
    /// input. The dotted ones have the same spelling as the topic config keys.
    /// </summary>
    public const string NameField = "name";

    public const string PartitionsField = "partitions";

    public const string ReplicationField = "replication";

    public const string RetentionMsField = "retention.ms";

    public const string RetentionBytesField = "retention.bytes";

    public const string MinInSyncField = "min.insync.replicas";

    public const string OtherConfigsField = "other.configs";

    public const string ReplicasField = "replicas";

    /// <summary>
    /// Each factory below sets one of these codes. They all share one dotted prefix and no two are
    /// equal, so the code alone tells the errors apart.
    /// </summary>
    public const string NameRequiredCode = "garvotec.topics.name_required";

    public const string NameTooLongCode = "garvotec.topics.name_too_long";

    public const string NameInvalidCode = "garvotec.topics.name_invalid";

    public const string NameReservedCode = "garvotec.topics.name_reserved";

    public const string AlreadyExistsCode = "garvotec.topics.already_exists";

    public const string CollidesCode = "garvotec.topics.collides";

    public const string PartitionsOutOfRangeCode = "garvotec.topics.partitions_out_of_range";

    public const string PartitionsNotIncreasedCode = "garvotec.topics.partitions_not_increased";

    public const string PartitionsInvalidCode = "garvotec.topics.partitions_invalid";

    public const string ReplicationOutOfRangeCode = "garvotec.topics.replication_out_of_range";

    public const string RetentionInvalidCode = "garvotec.topics.retention_invalid";

    public const string MinInSyncOutOfRangeCode = "garvotec.topics.min_insync_out_of_range";

    public const string ConfigLineInvalidCode = "garvotec.topics.config_line_invalid";

    public const string ConfigDuplicatedCode = "garvotec.topics.config_duplicated";

    public const string InvalidReplicationFactorCode = "garvotec.topics.invalid_replication_factor";

    public const string PolicyViolationCode = "garvotec.topics.policy_violation";

    public const string InternalCode = "garvotec.topics.internal";

    public const string DeletionDisabledCode = "garvotec.topics.deletion_disabled";

    public const string PurgeNotAllowedCode = "garvotec.topics.purge_not_allowed";

    public const string GoneCode = "garvotec.topics.gone";

    public const string ConfigInvalidCode = "garvotec.topics.config_invalid";

    public const string ConfigReadOnlyCode = "garvotec.topics.config_read_only";

    public const string ConfigTooLongCode = "garvotec.topics.config_too_long";

    public const string CopyFailedCode = "garvotec.topics.copy_failed";

    public const string ReplicaDuplicatedCode = "garvotec.topics.replica_duplicated";

    public const string BrokerUnknownCode = "garvotec.topics.broker_unknown";

    public const string ReplicasEmptyCode = "garvotec.topics.replicas_empty";

    /// <param name="broker">The broker written more than once; it is also a subject.</param>
    public static Error ReplicaDuplicated(int broker) => new()
    {
        Code = ReplicaDuplicatedCode,
        Message = $"The broker {broker} is written more than once.",
        Subjects = [ReplicasField, broker.ToString(CultureInfo.InvariantCulture)],
    };

    /// <param name="broker">The broker the cluster does not have; it is also a subject.</param>
    public static Error BrokerUnknown(int broker) => new()
    {
        Code = BrokerUnknownCode,
        Message = $"The cluster has no broker {broker}.",
        Subjects = [ReplicasField, broker.ToString(CultureInfo.InvariantCulture)],
    };

    /// <summary>
    /// Unlike the two broker errors above, this error has the field as its only subject, because no
    /// single broker is at fault.
    /// </summary>
    public static Error ReplicasEmpty() =>
        On(ReplicasField, ReplicasEmptyCode, "A partition has at least one replica.");

    /// <summary>
    /// This and the other name errors all use NameField as their subject, so a form shows each of
    /// them on the name input.
    /// </summary>
    public static Error NameRequired() => On(NameField, NameRequiredCode, "The name of a topic is required.");

    /// <summary>
    /// The 249 appears only in the message text. Nothing in this method checks a length.
    /// </summary>
    public static Error NameTooLong() => On(
        NameField,
        NameTooLongCode,
        "The name of a topic has at most 249 characters.");

    public static Error NameInvalid() => On(
        NameField,
        NameInvalidCode,
        "The name of a topic has only ASCII letters, digits, '.', '_' and '-'.");

    public static Error NameReserved() => On(
        NameField,
        NameReservedCode,
        "A topic is never named '.' nor '..'.");

    /// <summary>
    /// The message is whatever detail the caller passes, unchanged. Only the subject is fixed here.
    /// </summary>
    public static Error AlreadyExists(string detail = "")
        => On(NameField, AlreadyExistsCode, detail);

    /// <param name="other">The existing topic whose name collides with the new one.</param>
    public static Error Collides(TopicName other)
    {
        // The null check comes first because other.Value is read both for the message and for the
        // second subject.
        ArgumentNullException.ThrowIfNull(other);

        // The colliding name is also put in Subjects, after NameField, so a caller gets it without
        // parsing the message. For example, a topic named a_b colliding with a.b gets the subjects
        // name and a.b.
        return new()
        {
            Code = CollidesCode,
            Message = "The name collides with the topic " + other.Value + ", once '.' is read as '_'.",
            Subjects = [NameField, other.Value],
        };
    }

    /// <summary>
    /// The bounds 1 and 10000 are only stated in the message. This method checks nothing and takes
    /// no count.
    /// </summary>
    public static Error PartitionsOutOfRange() => On(
        PartitionsField,
        PartitionsOutOfRangeCode,
        "A topic has from 1 to 10000 partitions.");

    /// <param name="current">The number of partitions the topic has.</param>
    public static Error PartitionsNotIncreased(int current) => new()
    {
        Code = PartitionsNotIncreasedCode,
        Message = $"The topic has {current} partitions; the total is more than that.",
        Subjects = [PartitionsField, current.ToString(CultureInfo.InvariantCulture)],
    };

    /// <summary>
    /// The field is fixed, but the message is the caller's detail as given, unlike
    /// PartitionsOutOfRange with its fixed text.
    /// </summary>
    public static Error PartitionsInvalid(string detail)
        => On(PartitionsField, PartitionsInvalidCode, detail);

    /// <param name="brokers">The number of brokers in the cluster.</param>
    public static Error ReplicationOutOfRange(int brokers) => On(
        ReplicationField,
        ReplicationOutOfRangeCode,
        $"The factor of replication is from 1 to {brokers}, the number of brokers.");

    /// <param name="field">The retention field the error concerns.</param>
    public static Error RetentionInvalid(string field) => On(
        field,
        RetentionInvalidCode,
        "A retention is more than 0, or -1 for no limit.");

    /// <param name="replicationFactor">The replication factor, the highest allowed value.</param>
    public static Error MinInSyncOutOfRange(int replicationFactor) => new()
    {
        Code = MinInSyncOutOfRangeCode,
        Message = $"min.insync.replicas is from 1 to {replicationFactor}, the factor of replication.",
        Subjects = [MinInSyncField, replicationFactor.ToString(CultureInfo.InvariantCulture)],
    };

    /// <param name="line">The line that is not of the form name=value.</param>
    public static Error ConfigLineInvalid(string line) => new()
    {
        Code = ConfigLineInvalidCode,
        Message = $"The line '{line}' is not name=value.",
        Subjects = [OtherConfigsField, line],
    };

    /// <param name="name">The name of the entry written more than once.</param>
    public static Error ConfigDuplicated(string name) => new()
    {
        Code = ConfigDuplicatedCode,
        Message = $"The entry '{name}' is written more than once.",
        Subjects = [OtherConfigsField, name],
    };

    /// <summary>
    /// This uses the same field as ReplicationOutOfRange but a separate code, and the caller's
    /// detail replaces the built message.
    /// </summary>
    public static Error InvalidReplicationFactor(string detail)
        => On(ReplicationField, InvalidReplicationFactorCode, detail);

    /// <summary>
    /// From here on the factories set only Code and Message, so these errors concern no form field.
    /// This one and several below pass the caller's detail through as the message.
    /// </summary>
    public static Error PolicyViolation(string detail) => new()
    {
        Code = PolicyViolationCode,
        Message = detail,
    };

    /// <summary>
    /// The message is fixed because the same rule covers deleting, adding partitions and emptying
    /// an internal topic.
    /// </summary>
    public static Error Internal() => new()
    {
        Code = InternalCode,
        Message = "An internal topic is never deleted, given partitions nor emptied.",
    };

    /// <summary>
    /// The caller's detail becomes the whole message, and no field is named.
    /// </summary>
    public static Error DeletionDisabled(string detail) => new()
    {
        Code = DeletionDisabledCode,
        Message = detail,
    };

    /// <summary>
    /// This is built the same way as DeletionDisabled, differing only in its code.
    /// </summary>
    public static Error PurgeNotAllowed(string detail) => new()
    {
        Code = PurgeNotAllowedCode,
        Message = detail,
    };

    /// <summary>
    /// The message is the detail the caller passes, and no subject is set.
    /// </summary>
    public static Error Gone(string detail) => new()
    {
        Code = GoneCode,
        Message = detail,
    };

    /// <summary>
    /// Unlike ConfigLineInvalid and ConfigDuplicated, this does not name the other-configs field or
    /// an entry as a subject.
    /// </summary>
    public static Error ConfigInvalid(string detail) => new()
    {
        Code = ConfigInvalidCode,
        Message = detail,
    };

    /// <summary>
    /// The message is fixed and names no entry. A caller that needs to know which entry was refused
    /// has to keep track of it itself.
    /// </summary>
    public static Error ConfigReadOnly() => new()
    {
        Code = ConfigReadOnlyCode,
        Message = "The entry is not one a topic changes.",
    };

    /// <summary>
    /// The 32768 appears only in the message. No value is passed in or measured here.
    /// </summary>
    public static Error ConfigTooLong() => new()
    {
        Code = ConfigTooLongCode,
        Message = "The value of an entry has at most 32768 characters.",
    };

    /// <summary>
    /// Only the code and the caller's detail are set, the same as the other field-less errors
    /// above.
    /// </summary>
    public static Error CopyFailed(string detail) => new()
    {
        Code = CopyFailedCode,
        Message = detail,
    };

    /// <summary>An error whose only subject is the given field.</summary>
    private static Error On(string field, string code, string message) => new()
    {
        Code = code,
        Message = message,
        Subjects = [field],
    };
}
