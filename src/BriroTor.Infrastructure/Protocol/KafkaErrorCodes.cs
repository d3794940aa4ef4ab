using System.Globalization;
using BriroTor.Application.Clusters;
using BriroTor.Domain.Clusters;

namespace BriroTor.Infrastructure.Protocol;

/// <summary>The error codes a broker answers with, each with its name from the Kafka protocol to hand to a person when a broker declines. Codes not named here fall back to the bare number.</summary>
internal static class KafkaErrorCodes
{
    /// <summary>
    /// Each constant must keep its numeric value from the Kafka protocol, because the codes arrive
    /// as numbers on the wire.
    /// </summary>
    public const short None = 0;
    public const short UnknownTopicOrPartition = 3;
    public const short InvalidReplicaAssignment = 39;
    public const short NotController = 41;
    public const short ClusterAuthorizationFailed = 31;
    public const short UnsupportedSaslMechanism = 33;
    public const short UnsupportedVersion = 35;
    public const short SaslAuthenticationFailed = 58;

    /// <summary>A cancellation that names no reassignment in progress found the move already gone.</summary>
    public const short NoReassignmentInProgress = 85;

    /// <summary>
    /// Codes with no case here read as "error" plus the number in invariant culture, e.g. code 7
    /// becomes "error 7".
    /// </summary>
    public static string NameOf(short code) => code switch
    {
        None => "NONE",
        UnknownTopicOrPartition => "UNKNOWN_TOPIC_OR_PARTITION",
        InvalidReplicaAssignment => "INVALID_REPLICA_ASSIGNMENT",
        NotController => "NOT_CONTROLLER",
        NoReassignmentInProgress => "NO_REASSIGNMENT_IN_PROGRESS",
        ClusterAuthorizationFailed => "CLUSTER_AUTHORIZATION_FAILED",
        UnsupportedSaslMechanism => "UNSUPPORTED_SASL_MECHANISM",
        UnsupportedVersion => "UNSUPPORTED_VERSION",
        SaslAuthenticationFailed => "SASL_AUTHENTICATION_FAILED",
        _ => string.Create(CultureInfo.InvariantCulture, $"error {code}"),
    };

    /// <summary>A broker's own words about its answer, the name as the fallback.</summary>
    public static string Said(short code, string? message) =>
        string.IsNullOrWhiteSpace(message) ? NameOf(code) : message;

    /// <summary>A denied authorisation becomes a refusal of its own; every other error shares one phrasing.</summary>
    public static void ThrowIfError(short code, string? message, KafkaApi api)
    {
        // Authorisation failure is checked before the general case so that it gets the Denied
        // refusal rather than the shared Failed phrasing.
        if (code == ClusterAuthorizationFailed)
            throw new ProtocolRefusal(ClusterErrors.Denied(Said(code, message)));
        if (code != None)
            throw new ProtocolRefusal(ClusterErrors.Failed($"The broker answered {api} with {Said(code, message)}."));
    }
}
