/*
 * Checks a purge request, turns it into a plan with one end offset per partition, and sends that
 * plan to the cluster gateway. The topic name must parse and not be internal, and at least one end
 * must be given, none with a negative partition or offset. If the gateway returns no per-partition
 * purges, its error is sorted into a topic refusal or a cluster refusal. Otherwise the outcomes
 * are put in partition order and given back.
 */
using System.Globalization;
using Jalronor.Sdk.Application.Handlers;
using BriroTor.Application.Clusters;
using BriroTor.Contracts.Topics;
using BriroTor.Domain.Connections;
using BriroTor.Domain.Topics;

namespace BriroTor.Application.Topics;

/// <summary>
/// Drives <see cref="PurgeTopic"/>: the topic is named and the plan is coherent before the
/// cluster is touched; the per-partition outcomes come back in partition order.
/// </summary>
internal sealed class PurgeTopicHandler : ICommandHandler<PurgeTopic, PurgeTopicAnswer>
{
    private const string NoneNamed = "Name at least one partition to empty.";

    private readonly IKafkaClusterGateway _clusters;

    public PurgeTopicHandler(IKafkaClusterGateway clusters)
    {
        ArgumentNullException.ThrowIfNull(clusters);

        _clusters = clusters;
    }

    public async Task<PurgeTopicAnswer> HandleAsync(
        PurgeTopic command, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(command);

        if (!TopicName.TryParse(command.Topic, out var topic, out var invalid))
            return PurgeTopicAnswer.Invalid(TopicTranslation.Refusal(invalid));

        if (topic.IsInternal)
            return PurgeTopicAnswer.Invalid(TopicTranslation.Refusal(TopicErrors.Internal()));

        var ends = command.Ends;
        if (ends is null || ends.Count == 0)
            return PurgeTopicAnswer.Invalid(
                TopicTranslation.Refusal(TopicErrors.PartitionsInvalid(NoneNamed)));

        // Only the first bad entry is reported, even if several are negative.
        var broken = ends.FirstOrDefault(end => end.Partition < 0 || end.Offset < 0);
        if (broken is not null)
        {
            // A non-negative partition here means the offset is the negative value, so a sentence
            // is built. Otherwise the bad partition number alone becomes the text, e.g. partition
            // -3 gives "-3".
            var value = broken.Partition >= 0
                ? string.Create(CultureInfo.InvariantCulture,
                    $"The end of partition {broken.Partition} is negative.")
                : broken.Partition.ToString(CultureInfo.InvariantCulture);

            return PurgeTopicAnswer.Invalid(
                TopicTranslation.Refusal(TopicErrors.PartitionsInvalid(value)));
        }

        // Repeated partitions collapse to their lowest offset, so deleting never goes past any
        // requested end. For example, ends (2,50), (0,10), (2,30) become (0,10), (2,30).
        IReadOnlyList<PartitionEnd> plan =
        [
            .. ends
                .GroupBy(end => end.Partition)
                .OrderBy(same => same.Key)
                .Select(same => new PartitionEnd
                {
                    Partition = same.Key,
                    Offset = same.Min(end => end.Offset)
                })
        ];

        var report = await _clusters
            .PurgeAsync(new ConnectionId(command.Id), topic, plan, cancellationToken)
            .ConfigureAwait(false);

        var purges = report.Purges;
        // A null purge list marks a failed call; report.Result.Error then carries the reason.
        if (purges is null)
        {
            var refused = report.Result.Error;
            // Errors about the topic itself come back as Invalid, the same as a local validation
            // failure.
            return TopicTranslation.IsOfATopic(refused)
                ? PurgeTopicAnswer.Invalid(TopicTranslation.Refusal(refused))
                : PurgeTopicAnswer.RefusedBy(ClusterTranslation.Refusal(refused));
        }

        // The gateway's order is sorted again here, so the reply is in partition order.
        IReadOnlyList<PurgeOutcome> partitions =
        [
            .. purges
                .OrderBy(purge => purge.Partition)
                .Select(Outcome)
        ];

        return PurgeTopicAnswer.Done(partitions);
    }

    /// <summary>
    /// Every state other than Purged is reported as Refused.
    /// </summary>
    private static PurgeOutcome Outcome(PartitionPurge purge) => new()
    {
        Partition = purge.Partition,
        State = purge.State == PartitionPurgeState.Purged
            ? PurgeOutcomeState.Purged
            : PurgeOutcomeState.Refused,
        Start = purge.Start,
        Deleted = purge.Deleted,
        Detail = purge.Detail
    };
}
