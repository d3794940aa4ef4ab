using BriroTor.Contracts.Topics;
using Jalronor.Sdk.Application.Commands;
using Jalronor.Sdk.Application.Handlers;
using Jalronor.Sdk.Domain;
using BriroTor.Application.Clusters;
using BriroTor.Domain.Connections;
using BriroTor.Domain.Topics;

namespace BriroTor.Application.Topics;

/// <summary>
/// Replaces the replica placements of a topic's partitions. Invalid placements come back as
/// per-partition refusals and nothing is sent; otherwise all placements are submitted. The
/// brokers are read first so a placement naming an unknown broker is refused before any
/// change reaches the cluster.
/// </summary>
public sealed record ReassignReplicas(
    Guid Id,
    string Topic,
    IReadOnlyList<ReplicaDraft> Assignments) : ICommand<ReassignAnswer>;

internal sealed class ReassignReplicasHandler : ICommandHandler<ReassignReplicas, ReassignAnswer>
{
    private readonly IKafkaClusterGateway _clusters;
    private readonly IKafkaProtocol _protocol;

    public ReassignReplicasHandler(IKafkaClusterGateway clusters, IKafkaProtocol protocol)
    {
        ArgumentNullException.ThrowIfNull(clusters);
        ArgumentNullException.ThrowIfNull(protocol);

        _clusters = clusters;
        _protocol = protocol;
    }

    public async Task<ReassignAnswer> HandleAsync(
        ReassignReplicas command, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(command);

        // The topic name is checked before any cluster call.
        if (!TopicName.TryParse(command.Topic, out var name, out var problem))
            return ReassignAnswer.Invalid(TopicTranslation.Refusal(problem));

        var connection = new ConnectionId(command.Id);
        // Brokers are read before validation so placements can be checked against the cluster's
        // broker ids; if the describe fails, the whole command is refused.
        var reach = await _clusters.DescribeAsync(connection, cancellationToken)
            .ConfigureAwait(false);
        if (reach.Overview is not { } overview)
            return ReassignAnswer.RefusedBy(ClusterTranslation.Refusal(reach.Result.Error));

        // A set, so repeated broker ids from the overview collapse to one.
        var brokers = overview.Brokers.Select(broker => broker.Id).ToHashSet();

        var placements = new List<ReplicaAssignment>();
        var refusals = new List<PartitionRefusal>();

        // Within a request the first placement of a partition wins; the same partition
        // is never refused twice.
        foreach (var draft in command.Assignments.DistinctBy(draft => draft.Partition)
            .OrderBy(draft => draft.Partition))
        {
            // The loop keeps going after a refusal, so one answer reports every invalid placement,
            // not just the first.
            if (ReplicaAssignment.TryCreate(
                    draft.Partition, draft.Replicas, draft.Current.Count, brokers,
                    out var placement, out var refusal))
            {
                placements.Add(placement!);
                continue;
            }

            refusals.Add(new PartitionRefusal
            {
                Partition = draft.Partition,
                Refusal = TopicTranslation.Refusal(refusal!)
            });
        }

        // Any invalid placement refuses the whole command before the broker is touched, so
        // the cluster never sees a mixed valid/invalid request.
        if (refusals.Count > 0)
            return ReassignAnswer.Done(refusals);

        // Reached only when every placement is valid; all changes go out in a single call, in
        // partition order.
        var report = await _protocol.ReassignAsync(
                connection,
                [.. placements.Select(assignment => new ReplicaChange
                {
                    Topic = name.Value,
                    Partition = assignment.Partition,
                    Replicas = assignment.Replicas
                })],
                cancellationToken)
            .ConfigureAwait(false);

        return ReassignmentTranslation.Answer(report);
    }
}
