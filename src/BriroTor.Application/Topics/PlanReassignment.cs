using Jalronor.Sdk.Application.Handlers;
using Jalronor.Sdk.Application.Queries;

using BriroTor.Contracts.Clusters;
using BriroTor.Contracts.Topics;
using BriroTor.Domain.Clusters;
using BriroTor.Domain.Topics;

namespace BriroTor.Application.Topics;

/// <summary>
/// Write reassignment plan. Total; no IO — the counting is no
/// truth to ask, only domain logic over the drafts.
/// </summary>
/// <param name="Partitions">the drafts, in the user's order.</param>
/// <param name="Brokers">every broker of the cluster, in order.</param>
/// <param name="Spread">spread requested.</param>
public sealed record PlanReassignment(
    IReadOnlyList<ReplicaDraft> Partitions,
    IReadOnlyList<BrokerView> Brokers,
    bool Spread) : IQuery<ReassignmentPlanAnswer>;

/// <summary>Plan the drafts.</summary>
internal sealed class PlanReassignmentHandler
    : IQueryHandler<PlanReassignment, ReassignmentPlanAnswer>
{
    /// <inheritdoc/>
    public Task<ReassignmentPlanAnswer> HandleAsync(
        PlanReassignment query,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(query);

        // The domain value-objects the spread and the check work on.
        List<Broker> brokers =
            query.Brokers
                .Select(static broker => new Broker
                {
                    Id = broker.Id,
                    Host = broker.Host,
                    Port = broker.Port,
                    Rack = broker.Rack
                })
                .ToList();

        // Spread proposes; without it the drafts go as they stand.
        IReadOnlyList<ReplicaDraft> drafts = query.Spread
            ? query.Partitions
                .Zip(
                    ReplicaSpread.Propose(
                        [.. query.Partitions.Select(static draft => draft.Current.Count)],
                        brokers),
                    static (draft, spread) => draft with { Replicas = spread })
                .ToList()
            : query.Partitions;

        // The cluster's broker ids, handed to ReplicaAssignment.TryCreate for every draft.
        // Duplicate ids in Brokers collapse to one.
        HashSet<int> ids = brokers.Select(static broker => broker.Id).ToHashSet();

        // Each partition is planned; the total counts the moved replicas only.
        List<ReplicaPlan> partitions =
            drafts.Select(draft => Plan(draft, ids)).ToList();

        // Stays 0 when nothing moves or every plan is refused. A null product makes the sum null
        // from then on, because lifted long? addition yields null. MoveSizeShown is then null too.
        long? size = 0;
        foreach ((ReplicaDraft draft, ReplicaPlan plan) in drafts.Zip(partitions))
        {
            // Refused plans carry the unchecked draft replicas, so they add nothing to the total.
            if (plan.Refused is null)
            {
                // The drafts still name their brokers; only the moved count.
                int moved = plan.Replicas.Count(broker => !draft.Current.Contains(broker));

                // Unmoved partitions are skipped, so a null Size on a partition that does not move
                // cannot null the total.
                if (moved > 0)
                {
                    // Each replica not in Current copies the whole partition. With Size 1000 and 2
                    // new replicas, 2000 is added.
                    size += draft.Size * moved;
                }
            }
        }

        // There is no IO, so the answer is built synchronously and wrapped in a completed task.
        return Task.FromResult(
            new ReassignmentPlanAnswer
            {
                Partitions = partitions,
                MoveSize = size,
                MoveSizeShown = size is null ? null : SizeTranslation.Shown(size.Value),
            });
    }

    /// <summary>
    /// On refusal the plan keeps the draft's own replicas and has no ChangesFactor. Only Refused
    /// marks it.
    /// </summary>
    private static ReplicaPlan Plan(ReplicaDraft draft, IReadOnlySet<int> brokers)
        => ReplicaAssignment.TryCreate(
            draft.Partition,
            draft.Replicas,
            draft.Current.Count,
            brokers,
            out ReplicaAssignment? assignment,
            out Jalronor.Sdk.Domain.Error? error)
            ? new ReplicaPlan
            {
                Partition = draft.Partition,
                Replicas = assignment.Replicas,
                ChangesFactor = assignment.ChangesFactor,
            }
            : new ReplicaPlan
            {
                Partition = draft.Partition,
                Replicas = draft.Replicas,
                Refused = TopicTranslation.Refusal(error),
            };
}
