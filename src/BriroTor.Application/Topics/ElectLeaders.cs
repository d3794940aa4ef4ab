using System.Globalization;
using Jalronor.Sdk.Application.Commands;
using Jalronor.Sdk.Application.Handlers;
using Jalronor.Sdk.Domain;
using BriroTor.Application.Clusters;
using BriroTor.Contracts.Topics;
using BriroTor.Domain.Connections;
using BriroTor.Domain.Topics;

namespace BriroTor.Application.Topics;

/// <summary>
/// Command: name the partitions of a topic whose leader election should be forced. An empty collection
/// names no partition in particular.
/// </summary>
public sealed record ElectLeaders(
    Guid Id,
    string Topic,
    IReadOnlyList<int> Partitions,
    ElectionKind Kind) : ICommand<ElectLeadersAnswer>;

/// <summary>
/// Validates the command's identifiers — which need no cluster to refuse — then hands the partitions to the
/// cluster and answers its decision for each, in partition order.
/// </summary>
internal sealed class ElectLeadersHandler : ICommandHandler<ElectLeaders, ElectLeadersAnswer>
{
    private readonly IKafkaClusterGateway _clusters;

    public ElectLeadersHandler(IKafkaClusterGateway clusters)
    {
        ArgumentNullException.ThrowIfNull(clusters);

        _clusters = clusters;
    }

    public async Task<ElectLeadersAnswer> HandleAsync(ElectLeaders command, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(command);

        if (!TopicName.TryParse(command.Topic, out var topic, out var refused))
        {
            return ElectLeadersAnswer.Invalid(TopicTranslation.Refusal(refused!));
        }

        // Partitions is a list of ints, so FirstOrDefault yields 0 when no partition is negative,
        // and null only when the list itself is null. The next test must therefore check for a
        // value below zero, not just for a value: [1, -3, 2] is refused for -3, while [1, 2]
        // yields 0 and passes.
        int? negative = command.Partitions?.FirstOrDefault(partition => partition < 0);
        if (negative is { } partition && partition < 0)
        {
            return ElectLeadersAnswer.Invalid(TopicTranslation.Refusal(
                TopicErrors.PartitionsInvalid(partition.ToString(CultureInfo.InvariantCulture))));
        }

        // Duplicates are dropped and the rest sorted, so [3, 1, 3] is sent as [1, 3]. A null or
        // empty list is sent as null, naming no partition in particular.
        var partitions = command.Partitions is { Count: > 0 }
            ? command.Partitions.Distinct().Order().ToList()
            : null;
        // Any kind other than Unclean asks for a Preferred election.
        LeaderElectionKind kind = command.Kind == ElectionKind.Unclean
            ? LeaderElectionKind.Unclean
            : LeaderElectionKind.Preferred;

        ElectionReport report = await _clusters
            .ElectLeadersAsync(new ConnectionId(command.Id), topic, partitions, kind, cancellationToken)
            .ConfigureAwait(false);

        if (report.Elections is { } elections)
        {
            var outcomes = elections
                .OrderBy(election => election.Partition)
                .Select(Outcome)
                .ToList();

            return ElectLeadersAnswer.Done(outcomes);
        }

        // ElectionReport can only be built with elections and success, or with no elections and a
        // failure, so the error is set here.
        var error = report.Result.Error!;

        // Errors about the topic are answered as invalid input, and any other error as a refusal
        // by the cluster.
        return TopicTranslation.IsOfATopic(error)
            ? ElectLeadersAnswer.Invalid(TopicTranslation.Refusal(error))
            : ElectLeadersAnswer.RefusedBy(ClusterTranslation.Refusal(error));
    }

    /// <summary>
    /// Any state other than Elected or NotNeeded is shown as Refused.
    /// </summary>
    private static ElectionOutcome Outcome(PartitionElection election) => new()
    {
        Partition = election.Partition,
        State = election.State switch
        {
            PartitionElectionState.Elected => ElectionOutcomeState.Elected,
            PartitionElectionState.NotNeeded => ElectionOutcomeState.AlreadyPreferred,
            _ => ElectionOutcomeState.Refused
        },
        Detail = election.Detail
    };
}
