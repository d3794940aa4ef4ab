using Jalronor.Sdk.Application.Queries;
using Jalronor.Sdk.Application.Handlers;
using BriroTor.Application.Clusters;
using BriroTor.Contracts.Clusters;
using BriroTor.Contracts.Topics;
using BriroTor.Domain.Connections;
using BriroTor.Domain.Topics;

namespace BriroTor.Application.Topics;

/// <summary>
/// Query: ask the cluster what is still moving for one topic. <c>Result</c> answers
/// <c>ReassignmentsAnswer</c>: the moves, or why the cluster will not say.
/// </summary>
public sealed record ListReassignments(Guid Id, string Topic) : IQuery<ReassignmentsAnswer>;

/// <summary>
/// Validates the query's identifiers — which need no cluster to refuse — then hands the work to the
/// implementation, and translates its refusal for the screen.
/// </summary>
internal sealed class ListReassignmentsHandler : IQueryHandler<ListReassignments, ReassignmentsAnswer>
{
    private readonly IKafkaProtocol _protocol;

    public ListReassignmentsHandler(IKafkaProtocol protocol)
    {
        ArgumentNullException.ThrowIfNull(protocol);

        _protocol = protocol;
    }

    public async Task<ReassignmentsAnswer> HandleAsync(
        ListReassignments query,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(query);

        // A malformed topic name never reaches the cluster. It is answered as Failed with
        // the parse message, not through the cluster translation.
        if (!TopicName.TryParse(query.Topic, out var topic, out var refused))
        {
            return new ReassignmentsAnswer
            {
                Refusal = new ClusterRefusal
                {
                    Reason = ClusterRefusalReason.Failed,
                    Detail = refused!.Message
                }
            };
        }

        // TryParse succeeded, so topic is set.
        ReassignmentsReading reading = await _protocol
            .ListReassignmentsAsync(new ConnectionId(query.Id), topic!, cancellationToken)
            .ConfigureAwait(false);

        // A reading without reassignments is taken to carry the error that explains why.
        if (reading.Reassignments is not { } reassignments)
        {
            return new ReassignmentsAnswer
            {
                Refusal = ClusterTranslation.ProtocolRefusal(reading.Result.Error!)
            };
        }

        // The moves are sorted by partition so that repeated listings show in the same order.
        return new ReassignmentsAnswer
        {
            Partitions = reassignments
                .OrderBy(ongoing => ongoing.Partition)
                .Select(ReassignmentTranslation.Viewed)
                .ToList()
        };
    }
}
