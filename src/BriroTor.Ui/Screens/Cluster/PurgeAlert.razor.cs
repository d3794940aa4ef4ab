namespace BriroTor.Ui.Screens.Cluster;

using System.Globalization;

using BriroTor.Application.Topics;
using BriroTor.Contracts.Clusters;
using BriroTor.Contracts.Topics;
using BriroTor.Ui.Primitives.Actions;

using Jalronor.Sdk.Application.Dispatching;

using BriroTor.Ui.Components.Connections;
using BriroTor.Ui.Components.Overlays;

using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;

/// <summary>
/// Asks the operator to confirm a topic purge. Before asking, it reads the partitions to be emptied and shows how many messages they hold. The purge is only dispatched once the operator confirms, and it is limited to the end offsets that were read. Afterwards it reports how many messages were deleted and which partitions refused, and it tells the page that the topic has been purged.
/// </summary>
public sealed partial class PurgeAlert : ComponentBase, IDisposable
{
    /// <summary>
    /// What the partitions to be emptied hold: the total message count and how many partitions there are. Null while they are still being read, and again once the alert has been dismissed or confirmed.
    /// </summary>
    private (Int64 Messages, int Partitions)? _count;
    /// <summary>
    /// Set once a purge has been started, so that a second confirmation does not send it again.
    /// </summary>
    private Boolean _purging;
    /// <summary>
    /// The end offset at which each partition to be emptied was read. Empty until that read has come back.
    /// </summary>
    private IReadOnlyList<PurgeEnd> _ends = Array.Empty<PurgeEnd>();
    /// <summary>
    /// Cancelled when the component is disposed, which abandons any read or purge still in flight.
    /// </summary>
    private readonly CancellationTokenSource _leaving = new();

    /// <summary>
    /// Gets the connection whose cluster it is emptying.
    /// </summary>
    [Parameter, EditorRequired]
    public required Guid ConnectionId { get; set; }

    /// <summary>
    /// Gets the topic to be emptied.
    /// </summary>
    [Parameter, EditorRequired]
    public required String Topic { get; set; }

    /// <summary>
    /// Gets the partitions to empty. When null or empty, every partition of the topic is emptied; otherwise only the listed ones are.
    /// </summary>
    [Parameter]
    public IReadOnlyList<int>? Partitions { get; set; }

    /// <summary>
    /// Gets the callback invoked once the purge has deleted messages from at least one partition, so that the page can read its ends again.
    /// </summary>
    [Parameter]
    public EventCallback OnPurged { get; set; }

    /// <summary>
    /// Gets the callback invoked when the alert closes, whether it was dismissed, confirmed or failed.
    /// </summary>
    [Parameter]
    public EventCallback OnClose { get; set; }

    /// <summary>
    /// Gets the dispatcher.
    /// </summary>
    [Inject]
    private IDispatcher Dispatcher { get; set; } = null!;

    /// <summary>
    /// Gets the alert's localized text.
    /// </summary>
    [Inject]
    private IStringLocalizer<PurgeAlert> Text { get; set; } = null!;

    /// <summary>
    /// Gets the resources used to word a cluster refusal.
    /// </summary>
    [Inject]
    private IStringLocalizer<RefusalMessage> Refusals { get; set; } = null!;

    /// <summary>
    /// Gets the notifications through which the outcome is reported.
    /// </summary>
    [Inject]
    private Notifications Notifications { get; set; } = null!;

    /// <summary>
    /// Cancels whatever is still in flight and releases the token source.
    /// </summary>
    public void Dispose()
    {
        // Cancel comes before Dispose so that awaits still in flight see a cancelled token and
        // return quietly, not an ObjectDisposedException from the source.
        _leaving.Cancel();
        _leaving.Dispose();
    }

    /// <summary>
    /// Reads the topic's partitions, totals what is about to be emptied and captures the end offset of each partition. If the read fails, the failure is reported and the alert closes.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        TopicPartitionsAnswer? answer;

        try
        {
            answer = await Dispatcher.QueryAsync(new DescribeTopicPartitions(ConnectionId, Topic), _leaving.Token);
        }
        catch (OperationCanceledException) when (_leaving.IsCancellationRequested)
        {
            return;
        }

        var partitions = answer.Partitions;

        if (partitions is null)
        {
            // A null partition list means the read was refused. The alert closes without ever
            // showing, because _count stays null.
            Notifications.Fail(Text["PurgeAlert_Failed", Topic], Why(answer.Refusal));

            await OnClose.InvokeAsync();

            return;
        }

        var asked = Partitions;
        // A null or empty Partitions selects every partition. Listed numbers the topic does not
        // have are dropped silently, so the count may cover fewer partitions than were asked for.
        var mine = asked is { Count: > 0 }
            ? partitions.Where(partition => asked.Contains(partition.Number)).ToList()
            : partitions;

        // Setting the count is what makes the alert render at all, so it must come after the read
        // succeeds. Selecting no partitions still shows the alert, with zero messages and zero
        // partitions.
        _count = (mine.Sum(partition => partition.Messages), mine.Count);

        // Capturing each end offset here bounds the purge to what the operator was shown. Messages
        // produced after this read lie beyond these offsets and survive the purge.
        _ends = [.. mine.Select(partition => new PurgeEnd { Partition = partition.Number, Offset = partition.EndOffset })];
    }

    /// <summary>
    /// Hides the alert and closes it without purging.
    /// </summary>
    /// <returns>
    /// A task representing the asynchronous operation.
    /// </returns>
    private Task CancelAsync()
    {
        _count = null;

        return OnClose.InvokeAsync();
    }

    /// <summary>
    /// Hides the alert and dispatches the purge up to the captured ends, then reports the outcome. It notifies the page if any partition was purged, and then closes.
    /// </summary>
    /// <returns>
    /// A task representing the asynchronous operation.
    /// </returns>
    private async Task PurgeAsync()
    {
        // The confirm button can be clicked again while the send is awaited. This flag is never
        // cleared, so at most one purge is sent per alert.
        if (_purging)
        {
            return;
        }

        _purging = true;
        // Clearing the count hides the alert before the send is awaited, so the dialog disappears
        // at once rather than after the cluster answers.
        _count = null;

        PurgeTopicAnswer answer;

        try
        {
            answer = await Dispatcher.SendAsync(new PurgeTopic(ConnectionId, Topic, _ends), _leaving.Token);
        }
        catch (OperationCanceledException) when (_leaving.IsCancellationRequested)
        {
            return;
        }

        Say(answer);

        // The page is told to reread its ends only when some partition actually reports Purged. A
        // purge that was refused outright leaves Outcomes null and skips this.
        if (answer.Outcomes?.Any(outcome => outcome.State == PurgeOutcomeState.Purged) is true)
        {
            await OnPurged.InvokeAsync();
        }

        await OnClose.InvokeAsync();
    }

    /// <summary>
    /// Reports what a purge did. A purge that did not run is reported as a failure. Otherwise the deleted message count is announced if any partition succeeded, and every partition that refused is listed.
    /// </summary>
    /// <param name="answer">The answer to report.</param>
    private void Say(PurgeTopicAnswer answer)
    {
        // Outcomes and Refusals are read only after IsDone, so a purge that did not run never
        // reaches them.
        if (!answer.IsDone)
        {
            Notifications.Fail(Text["PurgeAlert_Failed", Topic], Why(answer));

            return;
        }

        var decided = answer.Refusals;

        // When fewer partitions refused than reported an outcome, at least one partition deleted
        // something. With three outcomes and one refusal, for example, success is announced and
        // one refusal is listed.
        if (decided.Count < answer.Outcomes.Count)
        {
            // A count of exactly one picks the singular text. Any other count, zero included, is
            // formatted with group separators, so 12345 shows as "12,345" in an English culture.
            var deleted = answer.Deleted == 1
                ? Text["PurgeAlert_PurgedOne", Topic]
                : Text["PurgeAlert_PurgedMany", answer.Deleted.ToString("N0", CultureInfo.CurrentCulture), Topic];

            Notifications.Succeed(deleted);
        }

        if (decided.Count > 0)
        {
            var detail = decided.Select(refused => Text["PurgeAlert_Refusal", refused.Partition.ToString(CultureInfo.CurrentCulture), refused.Detail].Value);

            Notifications.Fail(decided.Count == 1
                ? Text["PurgeAlert_RefusedOne"]
                : Text["PurgeAlert_RefusedMany", decided.Count.ToString("N0", CultureInfo.CurrentCulture)], String.Join(Text["PurgeAlert_RefusalSeparator"], detail));
        }
    }

    /// <summary>
    /// Words why a purge did not run. This may be a cluster refusal, the topic being gone, an internal failure or the detail the refusal carries. A generic invalid-purge text is used when none of these applies.
    /// </summary>
    /// <param name="answer">The answer to report.</param>
    private String Why(PurgeTopicAnswer? answer)
    {
        if (answer is not null)
        {
            // A cluster-level refusal takes precedence over a topic-specific reason.
            if (answer.Refusal is { } refusal)
            {
                return RefusalMessage.Worded(Refusals, refusal);
            }

            if (answer.Refused is { } refused)
            {
                switch (refused.Reason)
                {
                    case TopicRefusalReason.Gone:
                        return Text["PurgeAlert_Gone", Topic];

                    case TopicRefusalReason.Internal:
                        return Text["PurgeAlert_Internal"];

                    default:
                        // Reasons other than Gone and Internal fall back to the refusal's own
                        // detail. An empty detail falls through to the generic invalid-purge text.
                        if (refused.Detail is { Length: > 0 } detail)
                        {
                            return detail;
                        }

                        break;
                }
            }
        }

        return Text["PurgeAlert_Invalid"];
    }

    /// <summary>
    /// Words why the topic's partitions could not be read: either the topic is gone, or the refusal's own detail is used. Returns null when there is nothing to say.
    /// </summary>
    /// <param name="refusal">The refusal to report.</param>
    private String? Why(TopicDescriptionRefusal? refusal)
    {
        if (refusal is not null)
        {
            if (refusal.Reason == TopicDescriptionRefusalReason.TopicGone)
            {
                return Text["PurgeAlert_Gone", Topic];
            }

            if (refusal.Detail is { Length: > 0 } detail)
            {
                return detail;
            }
        }

        // Null means the failure is reported with a title and no detail.
        return default;
    }

    /// <summary>
    /// Spells out how many messages are about to be emptied.
    /// </summary>
    /// <param name="messages">The messages to spell out.</param>
    private String MessagesOf(Int64 messages) => messages == 1
        ? Text["PurgeAlert_MessagesOne"]
        : Text["PurgeAlert_MessagesMany", messages.ToString("N0", CultureInfo.CurrentCulture)];

    /// <summary>
    /// Spells out how many partitions are about to be emptied.
    /// </summary>
    /// <param name="partitions">The partitions to spell out.</param>
    private String PartitionsOf(Int32 partitions) => partitions == 1
        ? Text["PurgeAlert_PartitionsOne"]
        : Text["PurgeAlert_PartitionsMany", partitions.ToString("N0", CultureInfo.CurrentCulture)];
}
