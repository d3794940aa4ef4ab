/*
 * Reads one topic's partition description through the dispatcher and shows it as a table, with a
 * toolbar summary and, when the read was refused, a banner explaining why. The description is read
 * on first render, after a Revision change, on Refresh or Try again, and after a reassignment or
 * purge. _answer keeps the last description between reads, so a slow reread shows the old table
 * marked stale under a spinner. A context menu on the table's rows leads to one of three outcomes:
 * _reassigning opens the reassign dialog, _purging opens the purge alert, or the partition count
 * is handed to OnAddPartitions. Each of these nullable fields shows its popup while it is set.
 */
using BriroTor.Application.Topics;
using BriroTor.Contracts.Topics;
using BriroTor.Ui.Components.Feedback;
using BriroTor.Ui.Components.Overlays;
using BriroTor.Ui.Components.Shell;
using BriroTor.Ui.Components.Topics;
using BriroTor.Ui.Primitives.Actions;
using BriroTor.Ui.Primitives.Feedback;
using BriroTor.Ui.Primitives.Tables;
using Jalronor.Sdk.Application.Dispatching;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;

namespace BriroTor.Ui.Screens.Cluster;

// One topic's partitions: leaders, replicas, offsets and sizes, with the menu that reassigns
// replicas, purges partitions or adds partitions.
//
// Disposing the page abandons any read still under way.
public sealed class TopicPartitions : ComponentBase, IDisposable
{
    // A read quicker than this never shows the spinner (the same pause as the configuration's).
    public static readonly TimeSpan LoaderDelay = TopicConfig.LoaderDelay;

    /// <summary>
    /// These keys tie each popup line built in MenuOf to its case in ChooseAsync, so the two must
    /// stay in step.
    /// </summary>
    private const string ReassignKey = "reassign";
    private const string PurgeKey = "purge";
    private const string AddPartitionsKey = "add-partitions";

    /// <summary>
    /// Cancelled on Dispose; both the query and the loader delay take its token.
    /// </summary>
    private readonly CancellationTokenSource _leaving = new();

    private bool _reading;
    /// <summary>
    /// Set only when a read outlasts LoaderDelay; it drives the spinner and the table's Stale flag.
    /// </summary>
    private bool _loading;
    /// <summary>
    /// The last Revision acted on, compared with each new parameter set.
    /// </summary>
    private int _revision;
    /// <summary>
    /// Kept across rereads and replaced only when a read completes.
    /// </summary>
    private TopicPartitionsAnswer? _answer;

    // The partitions a menu was opened on, and where.
    private PartitionMenuRequest? _menu;

    // The partitions whose replicas are being reassigned.
    private IReadOnlyList<PartitionView>? _reassigning;

    // The partitions about to be purged.
    private IReadOnlyList<int>? _purging;

    [Parameter, EditorRequired]
    public required Guid ConnectionId { get; set; }

    [Parameter, EditorRequired]
    public required string Topic { get; set; }

    // The server's own topics are only read: nothing is purged, reassigned or added.
    [Parameter]
    public bool Internal { get; set; }

    // A new revision means the partition count changed elsewhere, so the partitions are read again.
    [Parameter]
    public int Revision { get; set; }

    /// <summary>
    /// Hidden only sets the root div's hidden attribute, so the component stays mounted and keeps
    /// its answer; the menu and dialogs render outside that div.
    /// </summary>
    [Parameter]
    public bool Hidden { get; set; }

    // Column widths by header, handed down to the table.
    [Parameter]
    public IReadOnlyDictionary<string, int>? Widths { get; set; }

    /// <summary>
    /// Passed straight through to the table.
    /// </summary>
    [Parameter]
    public EventCallback<ColumnWidth> OnResizeColumn { get; set; }

    // Raised with the topic's partition count, the number the add-partitions dialog grows from.
    [Parameter]
    public EventCallback<int> OnAddPartitions { get; set; }

    [Parameter]
    public EventCallback OnPurged { get; set; }

    [Inject]
    private IDispatcher Dispatcher { get; set; } = null!;

    /// <summary>
    /// The loader delay is timed on this provider rather than read off the system clock directly.
    /// </summary>
    [Inject]
    private TimeProvider Clock { get; set; } = null!;

    [Inject]
    private IStringLocalizer<TopicPartitions> Text { get; set; } = null!;

    [Inject]
    private Notifications Notifications { get; set; } = null!;

    /// <summary>
    /// 0 when there is no answer yet or it carries no partitions.
    /// </summary>
    private int Count => _answer?.Partitions?.Count ?? 0;

    public void Dispose()
    {
        // Cancel comes before Dispose so a pending query and delay see the cancellation.
        _leaving.Cancel();
        _leaving.Dispose();
    }

    /// <summary>
    /// Records the starting revision before OnParametersSetAsync runs, so the first parameter pass
    /// does not repeat the read OnInitializedAsync starts; with Revision 3 at start, _revision
    /// becomes 3 and the comparison skips.
    /// </summary>
    protected override void OnInitialized() => _revision = Revision;

    protected override Task OnInitializedAsync() => DescribeAsync();

    protected override Task OnParametersSetAsync()
    {
        // Only a changed value rereads: a parent bumping Revision from 3 to 4 triggers one read,
        // and later passes with 4 do nothing.
        if (Revision == _revision)
        {
            return Task.CompletedTask;
        }

        _revision = Revision;
        return DescribeAsync();
    }

    private async Task DescribeAsync()
    {
        // One read at a time; a refresh during a read relies on the read under way.
        if (_reading)
        {
            return;
        }

        _reading = true;

        try
        {
            // The query is started without awaiting so it can race the delay below.
            var answer = Dispatcher.QueryAsync(new DescribeTopicPartitions(ConnectionId, Topic), _leaving.Token);

            // WhenAny completes with whichever task finishes first and does not throw, even if the
            // delay is cancelled.
            await Task.WhenAny(answer, Task.Delay(LoaderDelay, Clock, _leaving.Token));
            // A query that finishes within LoaderDelay never sets _loading, so the spinner never
            // flashes.
            if (!answer.IsCompleted)
            {
                _loading = true;
                // Renders mid-read so the spinner and stale table appear while the query is still
                // awaited.
                StateHasChanged();
            }

            // A cancellation on leaving is swallowed below; any other failure propagates after the
            // finally block.
            _answer = await answer;
        }
        catch (OperationCanceledException) when (_leaving.IsCancellationRequested)
        {
            // Left before the partitions came back.
        }
        finally
        {
            // Both flags reset on every path, so Refresh is enabled again and the spinner clears
            // even after a failure.
            _reading = false;
            _loading = false;
        }
    }

    private IReadOnlyList<PopupCell> MenuOf(PartitionMenuRequest request)
    {
        // The reassign line is disabled whenever the answer names a reason. The hint's
        // localization key is that reason appended to TopicPartitions_ReassignUnavailable_.
        var unavailable = _answer?.ReassignmentUnavailable;
        return
        [
            new PopupLine
            {
                Key = ReassignKey,
                Label = Text["TopicPartitions_Reassign"],
                Disabled = unavailable is not null,
                Hint = unavailable is { } reason ? Text["TopicPartitions_ReassignUnavailable_" + reason].Value : null,
            },
            new PopupLine { Key = PurgeKey, Label = Text["TopicPartitions_Purge", request.Partitions.Count] },
            new PopupSeparator(),
            new PopupLine { Key = AddPartitionsKey, Label = Text["TopicPartitions_AddPartitions"], Icon = "general/add" },
        ];
    }

    /// <summary>
    /// An empty selection opens no menu.
    /// </summary>
    private void OpenMenu(PartitionMenuRequest request)
    {
        // The server's own topics offer no changes, so they get no menu.
        if (!Internal && request.Partitions.Count > 0)
        {
            _menu = request;
        }
    }

    private void CloseMenu() => _menu = null;

    private Task ChooseAsync(PopupLine line)
    {
        // The menu is cleared before acting, so it closes whichever line is chosen; with no menu
        // open the choice is ignored.
        var chosen = _menu;
        _menu = null;
        if (chosen is null)
        {
            return Task.CompletedTask;
        }

        switch (line.Key)
        {
            case ReassignKey:
                // Keeps the answer's own views and their table order: chosen numbers [4, 1] out of
                // partitions 0–5 give the views of 1 and then 4. With no answer the list is empty.
                _reassigning = [.. (_answer?.Partitions ?? []).Where(partition => chosen.Partitions.Contains(partition.Number))];
                break;

            case PurgeKey:
                _purging = chosen.Partitions;
                break;

            case AddPartitionsKey:
                return AddPartitionsAsync();
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Hands over the current count, for example 6 for a six-partition topic.
    /// </summary>
    private Task AddPartitionsAsync() => OnAddPartitions.InvokeAsync(Count);

    /// <summary>
    /// Closes the dialog, confirms with a notification and rereads so the new replica layout shows.
    /// </summary>
    private Task ReassignedAsync()
    {
        _reassigning = null;
        Notifications.Succeed(Text["TopicPartitions_Reassigned", Topic]);
        return DescribeAsync();
    }

    private void CloseReassign() => _reassigning = null;

    /// <summary>
    /// The parent hears of the purge first, then the offsets are read again.
    /// </summary>
    private async Task PurgedAsync()
    {
        await OnPurged.InvokeAsync();
        await DescribeAsync();
    }

    private void ClosePurge() => _purging = null;

    // Why the partitions were not there, said plainly.
    private string Why(TopicDescriptionRefusal refusal) => refusal.Reason switch
    {
        TopicDescriptionRefusalReason.TopicGone => Text["TopicPartitions_TopicGone", Topic],
        TopicDescriptionRefusalReason.Denied => Text["TopicPartitions_Denied", Topic],
        TopicDescriptionRefusalReason.TimedOut => Text["TopicPartitions_TimedOut"],
        _ => Text["TopicPartitions_Failed", refusal.Detail],
    };

    /// <summary>
    /// The root div holds the toolbar, the optional banner and the body with the table and spinner.
    /// The context menu, reassign dialog and purge alert follow as siblings, each present only
    /// while its field is set.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "topic-partitions");
        builder.AddAttribute(2, "hidden", Hidden);

        builder.OpenComponent<Toolbar>(3);
        builder.AddComponentParameter(4, "Label", Text["TopicPartitions_Toolbar"].Value);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(toolbar =>
        {
            toolbar.OpenComponent<ToolbarButton>(6);
            toolbar.AddComponentParameter(7, "Label", Text["TopicPartitions_Refresh"].Value);
            toolbar.AddComponentParameter(8, "Icon", "general/refresh");
            toolbar.AddComponentParameter(9, "Disabled", _reading);
            toolbar.AddComponentParameter(10, "OnClick", EventCallback.Factory.Create(this, DescribeAsync));
            toolbar.CloseComponent();
            if (!Internal)
            {
                toolbar.OpenComponent<ToolbarButton>(11);
                toolbar.AddComponentParameter(12, "Label", Text["TopicPartitions_AddPartitions"].Value);
                toolbar.AddComponentParameter(13, "Icon", "general/add");
                // Stays disabled until an answer with partitions arrives, since the callback needs
                // the partition count.
                toolbar.AddComponentParameter(14, "Disabled", _answer?.Partitions is null);
                toolbar.AddComponentParameter(15, "OnClick", EventCallback.Factory.Create(this, AddPartitionsAsync));
                toolbar.CloseComponent();
            }
            if (_answer is { Partitions: not null } summary)
            {
                toolbar.OpenElement(16, "span");
                toolbar.AddAttribute(17, "class", "topic-partitions-summary");
                // A null TotalSizeShown is replaced by a dash so the summary text stays complete.
                toolbar.AddContent(18, Text["TopicPartitions_Summary", summary.Partitions.Count, summary.Messages, summary.UnderReplicated, summary.Leaderless, summary.TotalSizeShown ?? "—", summary.Reassigning].Value);
                toolbar.CloseElement();
            }
        }));
        builder.CloseComponent();

        if (_answer?.Refusal is { } refusal)
        {
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "topic-partitions-banner");
            builder.OpenComponent<Banner>(21);
            // A denial is a warning; every other refusal reason is an error.
            builder.AddComponentParameter(22, "Kind", refusal.Reason == TopicDescriptionRefusalReason.Denied ? BannerKind.Warning : BannerKind.Error);
            builder.AddComponentParameter(23, "Inline", true);
            builder.AddComponentParameter(24, "PrimaryAction", Text["TopicPartitions_TryAgain"].Value);
            // Try again runs the same read as Refresh.
            builder.AddComponentParameter(25, "OnPrimaryAction", EventCallback.Factory.Create(this, DescribeAsync));
            builder.AddAttribute(26, "ChildContent", (RenderFragment)(banner => banner.AddContent(27, Why(refusal))));
            builder.CloseComponent();
            builder.CloseElement();
        }

        builder.OpenElement(28, "div");
        builder.AddAttribute(29, "class", "topic-partitions-body");

        // The table appears only when partitions came back, so a refusal with no partitions shows
        // just the banner.
        if (_answer?.Partitions is { } partitions)
        {
            builder.OpenComponent<PartitionTable>(30);
            builder.AddComponentParameter(31, "Partitions", partitions);
            builder.AddComponentParameter(32, "Label", Text["TopicPartitions_Table", Topic].Value);
            builder.AddComponentParameter(33, "SizeUnavailable", _answer.SizeUnavailable);
            // During a slow reread the previous answer's rows stay visible, flagged as stale.
            builder.AddComponentParameter(34, "Stale", _loading);
            builder.AddComponentParameter(35, "Widths", Widths);
            builder.AddComponentParameter(36, "OnResizeColumn", EventCallback.Factory.Create(this, OnResizeColumn));
            builder.AddComponentParameter(37, "OnMenu", EventCallback.Factory.Create<PartitionMenuRequest>(this, OpenMenu));
            builder.CloseComponent();
        }

        // The spinner sits in the body next to the stale table.
        if (_loading)
        {
            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "class", "topic-partitions-loading");
            builder.OpenComponent<Loader>(40);
            builder.CloseComponent();
            builder.CloseElement();
        }

        builder.CloseElement();
        // This closes the root div; the popups below lie outside it.
        builder.CloseElement();

        if (_menu is { } menu)
        {
            builder.OpenComponent<ContextMenu>(41);
            builder.AddComponentParameter(42, "Items", MenuOf(menu));
            builder.AddComponentParameter(43, "Label", Text["TopicPartitions_Menu"].Value);
            builder.AddComponentParameter(44, "Origin", menu.Origin);
            builder.AddComponentParameter(45, "OnChoose", EventCallback.Factory.Create<PopupLine>(this, ChooseAsync));
            builder.AddComponentParameter(46, "OnClose", EventCallback.Factory.Create(this, CloseMenu));
            builder.CloseComponent();
        }

        if (_reassigning is { } reassigning)
        {
            builder.OpenComponent<ReassignDialog>(47);
            builder.AddComponentParameter(48, "ConnectionId", ConnectionId);
            builder.AddComponentParameter(49, "Topic", Topic);
            builder.AddComponentParameter(50, "Partitions", reassigning);
            builder.AddComponentParameter(51, "OnReassigned",
                EventCallback.Factory.Create<IReadOnlyDictionary<int, IReadOnlyList<int>>>(this, ReassignedAsync));
            builder.AddComponentParameter(52, "OnCancel", EventCallback.Factory.Create(this, CloseReassign));
            builder.CloseComponent();
        }

        if (_purging is { } purging)
        {
            builder.OpenComponent<PurgeAlert>(53);
            builder.AddComponentParameter(54, "ConnectionId", ConnectionId);
            builder.AddComponentParameter(55, "Topic", Topic);
            builder.AddComponentParameter(56, "Partitions", purging);
            builder.AddComponentParameter(57, "OnPurged", EventCallback.Factory.Create(this, PurgedAsync));
            builder.AddComponentParameter(58, "OnClose", EventCallback.Factory.Create(this, ClosePurge));
            builder.CloseComponent();
        }
    }
}
