using BriroTor.Application.Clusters;
using BriroTor.Contracts.Topics;
using Jalronor.Sdk.Domain;

namespace BriroTor.Application.Topics;

/// <summary>
/// Maps gateway reassignment reports and ongoing-reassignment observations to the public
/// contracts, and tells which protocol failures make reassignment unavailable.
/// </summary>
internal static class ReassignmentTranslation
{
    /// <summary>
    /// The mechanism name carried by an unsupported-mechanism failure that makes the
    /// deployment unusable for reassignment.
    /// </summary>
    private const string Kerberos = "GSSAPI";

    /// <summary>
    /// Partitions the cluster refused become per-partition refusals in partition order;
    /// a report without partitions is a refusal of the whole request.
    /// </summary>
    public static ReassignAnswer Answer(ReassignmentReport report)
    {
        // No partition list means the cluster refused the request as a whole.
        var partitions = report.Partitions;
        if (partitions is null)
            return ReassignAnswer.RefusedBy(
                ClusterTranslation.ProtocolRefusal(report.Result.Error));

        // Only refused partitions are listed, so an empty list means no reported partition was
        // refused.
        IReadOnlyList<PartitionRefusal> refusals =
        [
            .. partitions
                .Where(partition => partition.Refusal is not null)
                .OrderBy(partition => partition.Partition)
                .Select(partition => new PartitionRefusal
                {
                    Partition = partition.Partition,
                    Refusal = new TopicRefusal
                    {
                        Field = TopicField.Replicas,
                        Reason = TopicRefusalReason.ReassignmentRefused,
                        Detail = partition.Refusal!
                    }
                })
        ];

        return ReassignAnswer.Done(refusals);
    }

    public static PartitionReassignmentView Viewed(OngoingReassignment ongoing)
    {
        return new PartitionReassignmentView
        {
            Partition = ongoing.Partition,
            Reassignment = new ReassignmentView
            {
                Replicas = ongoing.Replicas,
                Adding = ongoing.Adding,
                Removing = ongoing.Removing
            }
        };
    }

    /// <summary>
    /// An unsupported Kerberos mechanism means an unusable deployment, an unsupported API
    /// means an unsupported version; any other failure gives no reason.
    /// </summary>
    public static ReassignmentUnavailableReason? Unavailable(Error error)
    {
        switch (error.Code)
        {
            // Only a message of exactly "GSSAPI" counts; any other unsupported mechanism gives no
            // reason.
            case "garvotec.protocol.mechanism_unsupported" when error.Message == Kerberos:
                return ReassignmentUnavailableReason.Kerberos;
            // The message is not looked at for an unsupported API.
            case "garvotec.protocol.api_unsupported":
                return ReassignmentUnavailableReason.Unsupported;
            default:
                return null;
        }
    }
}
