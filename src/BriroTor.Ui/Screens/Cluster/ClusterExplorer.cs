using System.Globalization;
using Jalronor.Sdk.Application.Dispatching;
using BriroTor.Application.Clusters;
using BriroTor.Application.Groups;
using BriroTor.Application.Topics;
using BriroTor.Contracts.Clusters;
using BriroTor.Contracts.Groups;
using BriroTor.Contracts.Topics;
using BriroTor.Ui.Components.Connections;
using BriroTor.Ui.Components.Feedback;
using BriroTor.Ui.Components.Groups;
using BriroTor.Ui.Components.Overlays;
using BriroTor.Ui.Components.Shell;
using BriroTor.Ui.Components.Trees;
using BriroTor.Ui.Primitives.Actions;
using BriroTor.Ui.Primitives.Feedback;
using BriroTor.Ui.Primitives.Inputs;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

namespace BriroTor.Ui.Screens.Cluster;

/// <summary>
/// The cluster's own tree: topics, consumer groups and brokers.
/// </summary>
/// <remarks>
/// Explorer is the shell phrase, and the
/// docked panel title reads it. The component stays named for the screen it
/// is. Tooling names apart too: <c>cluster-tree</c>, <c>cluster-filter</c>,
/// <c>cluster-context-menu</c> and the confirmation titles.
/// </remarks>
public sealed class ClusterExplorer : ComponentBase, IDisposable
{
    /// <summary>
    /// Fixed node keys. Nothing renders on a node's label: a cluster name
    /// here would be a key the whole way down.
    /// </summary>
    private const string TopicsKey = "topics";
    private const string GroupsKey = "groups";
    /// <summary>
    /// A group row's key is this prefix followed by the group id, for example "group:billing";
    /// GroupOf strips it back off, and BranchOf maps any such key to the Groups branch.
    /// </summary>
    private const string GroupPrefix = "group:";
    /// <summary>
    /// Menu keys for group rows, matched in ChooseAsync; the delete entry is offered only for
    /// groups in the Empty or Dead state.
    /// </summary>
    private const string OpenGroupKey = "open-group";
    private const string DeleteGroupKey = "delete-group";
    /// <summary>
    /// Holds the same text as the public BrokersNode, so a GoToAsync call with BrokersNode resolves
    /// through BranchOf to this branch.
    /// </summary>
    private const string BrokersKey = "brokers";

    /// <summary>
    /// How long a read may take before the tree gets a loader inside the
    /// old one.
    /// </summary>
    /// <remarks>
    /// Under the threshold a slow broker never flashes one: the answer
    /// lands and the readout carries on unchanged. Once it is shown it stays
    /// until the read ends, so it never swaps back down mid-wait.
    /// </remarks>
    public static readonly TimeSpan LoaderDelay = TimeSpan.FromMilliseconds(200);

    /// <summary>
    /// The Brokers group's node. Public: the search's "jump to broker" is a
    /// navigation request handed across components, and the constant is how
    /// the two agree on it.
    /// </summary>
    public const string BrokersNode = "brokers";

    /// <summary>
    /// A topic row's key is this prefix plus the topic name, for example "topic:orders"; TopicOf
    /// returns "orders" from it, and PathOf uses that name as the breadcrumb text.
    /// </summary>
    private const string TopicPrefix = "topic:";

    /// <summary>
    /// A broker's node prefix; <see cref="BrokerNode"/> builds the key.
    /// </summary>
    private const string BrokerPrefix = "broker:";

    /// <summary>
    /// Menu keys for topic rows and the Topics branch, switched on in ChooseAsync; produce,
    /// add-partitions, rename, purge and delete are offered only for non-internal topics.
    /// </summary>
    private const string NewTopicKey = "new-topic";
    private const string OpenTopicKey = "open-topic";
    private const string ProduceKey = "produce-message";
    private const string AddPartitionsKey = "add-partitions";
    private const string DeleteTopicKey = "delete-topic";
    private const string RenameTopicKey = "rename-topic";
    private const string PurgeTopicKey = "purge-topic";
    /// <summary>
    /// The parent "Copy" entry built by Copy; the entry the user picks is its child's key, and
    /// ChooseAsync has no case for this key itself, so choosing the parent alone does nothing.
    /// </summary>
    private const string CopyKey = "copy";
    /// <summary>
    /// The only entry in the Filter menu; ChooseFilterAsync ignores any other key.
    /// </summary>
    private const string ShowInternalKey = "show-internal";

    /// <summary>
    /// Copy actions. Same keys for every row kind: what a row's Copy copies
    /// is the right-clicked row's own text, not its heading. Copying the
    /// heading is what the style's
    /// <c>copy</c> with no value does, and it is how a broker's address ended
    /// up on the clipboard as "Broker 1".
    /// </summary>
    private const string CopyNameKey = "copy-name";
    /// <summary>
    /// Copies the group id from the row's key, and the address key copies "host:port" built from
    /// the listed broker.
    /// </summary>
    private const string CopyGroupIdKey = "copy-group-id";
    private const string CopyAddressKey = "copy-address";

    /// <summary>The attribute the explorer's scoped styles are keyed to.</summary>
    private const string Scope = "b-77wn8anlgh";

    /// <summary>Cluster connection these nodes read from.</summary>
    [Parameter, EditorRequired]
    public required Guid ConnectionId { get; set; }

    /// <summary>
    /// The cluster as the shell read it at open; the Brokers branch shows
    /// it while the fresh read is out.
    /// </summary>
    /// <remarks>
    /// It takes the already-read cluster and re-reads when
    /// <see cref="ConnectionId"/> flips. Still no default, so an unset
    /// parameter fails at build instead of probing nothing.
    /// </remarks>
    [Parameter, EditorRequired]
    public required ClusterView Cluster { get; set; }

    /// <summary>The window that holds this screen, for focusing it.</summary>
    [Parameter]
    public string? Id { get; set; }

    /// <summary>
    /// Placement, Size and the rest of the window chrome, handed on to the
    /// <see cref="ToolWindow"/> as they come.
    /// </summary>
    [Parameter]
    public ToolWindowPlacement Placement { get; set; }

    /// <summary>
    /// Size, Maximized, Hidden and the three callbacks below are passed to the ToolWindow
    /// unchanged; nothing in this component reads them for its own state.
    /// </summary>
    [Parameter]
    public int? Size { get; set; }

    [Parameter]
    public bool Maximized { get; set; }

    [Parameter]
    public EventCallback OnOptions { get; set; }

    [Parameter]
    public EventCallback OnHeaderDoubleClick { get; set; }

    [Parameter]
    public EventCallback OnEscape { get; set; }

    [Parameter]
    public bool Hidden { get; set; }

    /// <summary>
    /// Whether the tree shows internal topics; the page owns the setting.
    /// </summary>
    /// <remarks>
    /// The Filter menu flips it and reports the new value through
    /// <see cref="ShowInternalTopicsChanged"/>.
    /// </remarks>
    [Parameter]
    public bool ShowInternalTopics { get; set; } = true;

    /// <summary>
    /// The page's half of the round trip: a flipped copy goes up before
    /// it comes back down, or discarding the panel would have it back
    /// (the settings tool states the same pair).
    /// </summary>
    [Parameter]
    public EventCallback<bool> ShowInternalTopicsChanged { get; set; }

    /// <summary>
    /// The path down to the selected node:
    /// nothing selected, one level, or two. Empty when nothing is
    /// selected.
    /// </summary>
    /// <remarks>
    /// The one answer for what is selected. The editor tab head reads
    /// it, and a node selected from anywhere else reaches it,
    /// because the selection lives here and nowhere else. Emitted only
    /// when the selection is set, never on an expand or a collapse: a
    /// branch on its own is not a selected node.
    /// </remarks>
    [Parameter]
    public EventCallback<IReadOnlyList<ExplorerLevel>> OnPathChanged { get; set; }

    /// <summary>
    /// The cluster as this tool re-read it: the shell relays it to whatever
    /// is asking after it, the cluster info zone the first.
    /// </summary>
    [Parameter]
    public EventCallback<ClusterView> OnClusterRead { get; set; }

    /// <summary>
    /// A Topics child opened: the shell opens its editor.
    /// </summary>
    [Parameter]
    public EventCallback<TopicView> OnOpenTopic { get; set; }

    /// <summary>
    /// A consumer group opened: the shell opens its editor.
    /// </summary>
    [Parameter]
    public EventCallback<ConsumerGroupSummaryView> OnOpenGroup { get; set; }

    /// <summary>
    /// Produce Message chosen: the shell takes it from there.
    /// </summary>
    [Parameter]
    public EventCallback<TopicView> OnProduceMessage { get; set; }

    /// <summary>
    /// Add Partitions chosen: the shell opens the add-partitions editor.
    /// </summary>
    [Parameter]
    public EventCallback<TopicView> OnAddPartitions { get; set; }

    /// <summary>
    /// A topic was deleted, so whatever the shell shows for that topic can
    /// stop looking at what is gone.
    /// </summary>
    [Parameter]
    public EventCallback<string> OnTopicDeleted { get; set; }

    /// <summary>A topic was purged.</summary>
    [Parameter]
    public EventCallback<string> OnTopicPurged { get; set; }

    /// <summary>A topic was renamed.</summary>
    [Parameter]
    public EventCallback<TopicRename> OnTopicRenamed { get; set; }

    /// <inheritdoc cref="GroupDeletion"/>
    [Parameter]
    public EventCallback<GroupDeletion> OnGroupDeleted { get; set; }

    /// <inheritdoc cref="GroupDeletion"/>
    [Parameter]
    public EventCallback<GroupDeletion> OnGroupChanged { get; set; }

    /// <summary>
    /// Every read goes through QueryAsync and every change goes through SendAsync on this
    /// dispatcher, each with the _leaving token.
    /// </summary>
    [Inject] private IDispatcher Dispatcher { get; set; } = null!;
    /// <summary>
    /// The loader delay is measured against this TimeProvider, through the Task.Delay overload that
    /// takes one.
    /// </summary>
    [Inject] private TimeProvider Clock { get; set; } = null!;
    [Inject] private IStringLocalizer<ClusterExplorer> Text { get; set; } = null!;
    /// <summary>
    /// Localizer for the shared refusal wording, handed to RefusalMessage.Worded when a deletion is
    /// refused in a general way.
    /// </summary>
    [Inject] private IStringLocalizer<RefusalMessage> Refusals { get; set; } = null!;
    /// <summary>
    /// Localizer handed to GroupStates.Worded for the state hint on each group row.
    /// </summary>
    [Inject] private IStringLocalizer<GroupStates> States { get; set; } = null!;
    [Inject] private Notifications Notifications { get; set; } = null!;
    [Inject] private Clipboard Clipboard { get; set; } = null!;

    /// <summary>
    /// Cancels every read still out when the screen goes away.
    /// </summary>
    private readonly CancellationTokenSource _leaving = new();

    /// <summary>
    /// Unique: nearly every part of this surface must be findable. Falls back to the historical id so a mount without a
    /// window id still works.
    /// </summary>
    private string TheTree => Id is null ? "cluster-tree" : $"{Id}-tree";

    /// <summary>
    /// Unique for the same reason: two windows open at
    /// once is the ordinary case here, not a corner case.
    /// </summary>
    private string TheFilter => Id is null ? "cluster-filter" : $"{Id}-filter";

    /// <summary>
    /// Keys of the expanded branches, compared ordinally; it starts with Topics open, and every
    /// change assigns a new set rather than changing this one in place.
    /// </summary>
    private IReadOnlySet<string> _expanded = Opened(TopicsKey);

    /// <summary>
    /// What the Filter box keeps: branch names that hold a match and every
    /// row under one, case-insensitive substring (the field's own note). Empty
    /// shows everything.
    /// </summary>
    private string _filter = string.Empty;

    /// <summary>
    /// The search box, focused when the tree asks to find.
    /// </summary>
    private SearchField? _search;
    /// <summary>
    /// Whether the Filter popup is open; it is anchored beside the toolbar button with the id from
    /// TheFilter.
    /// </summary>
    private bool _filterOpen;

    /// <summary>
    /// The connection whose data is on screen; it starts as null, so the first OnParametersSetAsync
    /// resets the state and reads.
    /// </summary>
    private Guid? _shownFor;
    /// <summary>
    /// Generation number of the newest topic read; each ReadAsync increments it and ignores its own
    /// answer once the counter has moved on.
    /// </summary>
    private int _reading;
    /// <summary>
    /// Set only after LoaderDelay has passed with the topic answer still out, and cleared when that
    /// same read ends.
    /// </summary>
    private bool _loading;
    /// <summary>
    /// Null until a topic list arrives; while it is null the tree is not rendered, and a refusal
    /// leaves any earlier list in place.
    /// </summary>
    private IReadOnlyList<TopicView>? _topics;
    /// <summary>
    /// The cluster from this tool's own DescribeCluster read; while it is null, the Cluster
    /// parameter stands in for it.
    /// </summary>
    private ClusterView? _cluster;
    /// <summary>
    /// A refusal from the topic or cluster read, shown as the error banner above the tree.
    /// </summary>
    private ClusterRefusal? _refusal;
    /// <summary>
    /// Key of the selected node, or null; it changes only through SelectAsync, except for the reset
    /// on a connection change.
    /// </summary>
    private string? _selected;
    private Tree? _tree;
    /// <summary>
    /// The row the context menu was opened for, and where the menu appears; the menu is drawn only
    /// while both are set.
    /// </summary>
    private string? _menuFor;
    private PopupOrigin? _menuAt;
    /// <summary>
    /// The local state of the internal-topics toggle; _givenShowInternal is the last value the page
    /// passed in, and it starts null so the first parameters are copied.
    /// </summary>
    private bool _showInternal = true;
    private bool? _givenShowInternal;

    /// <summary>
    /// Every topic: internal ones only when asked.
    /// </summary>
    /// <remarks>
    /// Filtered here, where the tree is assembled, and not where the
    /// read lands: the hidden count beside Topics needs the full set.
    /// </remarks>
    private IReadOnlyList<TopicView> ShownTopics =>
        _showInternal
            ? _topics ?? []
            : [.. (_topics ?? []).Where(topic => !topic.IsInternal)];

    /// <summary>
    /// Shown topics that match the search, in the order they were read.
    /// </summary>
    private IReadOnlyList<TopicView> FoundTopics =>
        [.. ShownTopics.Where(topic => Found(topic.Name))];

    /// <summary>
    /// Stays null until groups have been read, so callers can tell a list that has not been read
    /// from one where nothing matches.
    /// </summary>
    private IReadOnlyList<ConsumerGroupSummaryView>? FoundGroups =>
        _groups?.Where(group => Found(group.Id)).ToList();

    private bool Searching => _filter.Length > 0;

    /// <summary>
    /// An empty filter matches every name; otherwise the match is a case-insensitive substring, so
    /// "ORD" matches "orders".
    /// </summary>
    private bool Found(string name) =>
        !Searching || name.Contains(_filter, StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// A single checkable line whose tick mirrors _showInternal.
    /// </summary>
    private IReadOnlyList<PopupCell> FilterMenu =>
        [new PopupLine { Key = ShowInternalKey, Label = Text["Explorer_ShowInternal"], Checked = _showInternal }];

    /// <summary>
    /// Built fresh on every access, which also covers the InTree lookups, so the result always
    /// reflects the current filter, toggle and data.
    /// </summary>
    private IReadOnlyList<TreeItem> Items
    {
        get
        {
            IReadOnlyList<TopicView> shown = ShownTopics;
            // shown is the full visible set, used for counts; topics is the search result, used
            // for the rows.
            IReadOnlyList<TopicView> topics = FoundTopics;
            // Brokers come from the fresh read once it arrives, and from the shell's copy until
            // then.
            ClusterView cluster = _cluster ?? Cluster;

            return
            [
                new TreeItem
                {
                    // Each topic that is internal and follows a non-internal one gets a separator
                    // above it; the first topic never does, because at is 0 there.
                    Key = TopicsKey,
                    Text = Text["Explorer_Topics"],
                    Icon = "nodes/folder",
                    Hint = TopicsHint(shown.Count, topics.Count),
                    Children = topics.Count != 0
                        ? [.. topics.Select((topic, at) => Topic(topic, at > 0 && topic.IsInternal && !topics[at - 1].IsInternal))]
                        : [new TreeItem
                        {
                            // Shows "no matches" only when a search hides existing topics; with no
                            // visible topics at all, even during a search, it shows "no topics".
                            Key = "topics-none",
                            Text = Searching && shown.Count > 0 ? Text["Explorer_NoMatches"] : Text["Explorer_NoTopics"],
                            Placeholder = true,
                        }],
                },
                new TreeItem
                {
                    Key = GroupsKey,
                    Text = Text["Explorer_Groups"],
                    Icon = "nodes/folder",
                    Hint = _groups is { } groups ? Counted(FoundGroups!.Count, groups.Count) : null,
                    Children = GroupRows,
                },
                new TreeItem
                {
                    Key = BrokersKey,
                    Text = Text["Explorer_Brokers"],
                    Icon = "nodes/folder",
                    Hint = cluster.Brokers.Count.ToString(CultureInfo.CurrentCulture),
                    Children = [.. cluster.Brokers.OrderBy(broker => broker.Id).Select(broker => Broker(broker, cluster.ControllerId))],
                },
            ];
        }
    }

    /// <summary>
    /// Chooses one of four states in order: matching group rows, a "none" row, a failure row, or a
    /// loading row, which is also what shows before any read has started.
    /// </summary>
    private IReadOnlyList<TreeItem> GroupRows
    {
        get
        {
            IReadOnlyList<ConsumerGroupSummaryView>? found = FoundGroups;
            ConsumerGroupRefusal? refusal = _groupsRefusal;

            // Reached only after a read has produced a non-null list with at least one match.
            if (found is { Count: > 0 })
                return [.. found.Select(Group)];

            if (found is not null)
                return [new TreeItem
                {
                    // Shows "no matches" when groups exist but the search hides all of them, and
                    // "no groups" when the list is empty.
                    Key = "groups-none",
                    Text = _groups is { Count: > 0 } ? Text["Explorer_NoMatches"] : Text["Explorer_NoGroups"],
                    Placeholder = true,
                }];

            // While a re-read is busy, the earlier failure gives way to the loading row.
            if (refusal is not null && !_groupsBusy)
                return [new TreeItem
                {
                    Key = "groups-failed",
                    Text = Text["Explorer_GroupsFailed"],
                    Icon = "status/error",
                    Title = WhyNotListed(refusal),
                    Placeholder = true,
                }];

            return [new TreeItem
            {
                // The spinner turns on only after ReadGroupsAsync has waited LoaderDelay; before
                // that the row shows its text alone.
                Key = "groups-loading",
                Text = Text["Explorer_GroupsLoading"],
                Loading = _groupsLoader,
                Placeholder = true,
            }];
        }
    }

    /// <summary>
    /// <c>47 hidden</c> and <c>1 hidden</c> beat the opaque <c>+47</c> the
    /// neighbouring tools print: a number with no subject is a puzzle some
    /// users refuse to solve (the note on <c>Explorer_HiddenMany</c>).
    /// </summary>
    /// <remarks>
    /// Counts against the full set, not against what is shown: the
    /// hide toggle hides topics by choice, and a count that lost sight of
    /// that would be the same lie a search count used to be.
    /// </remarks>
    private string TopicsHint(int shown, int found)
    {
        // Counts hidden topics against the full read list; for example, 150 topics with 3 internal
        // ones hidden gives shown 147 and hidden 3, so the hint reads with Explorer_HiddenMany.
        int hidden = (_topics?.Count ?? 0) - shown;

        // A search takes precedence and counts against the shown set, so the 3 hidden topics above
        // are not part of "2 of 147".
        return Searching ? Counted(found, shown)
            : hidden > 1 ? Text["Explorer_HiddenMany", hidden]
            : hidden == 1 ? Text["Explorer_HiddenOne", hidden]
            : shown.ToString(CultureInfo.CurrentCulture);
    }

    /// <summary>"2 of 147" while searching, else one number.</summary>
    /// <remarks><c>Filtered</c> across the lists, not repeated in each.</remarks>
    private string Counted(int found, int all) =>
        Searching ? Text["Explorer_Filtered", found, all] : all.ToString(CultureInfo.CurrentCulture);

    /// <summary>
    /// Completes at once when the tree has not been rendered yet, which is the case until the first
    /// topic list arrives.
    /// </summary>
    public Task FocusAsync() => _tree?.FocusAsync() ?? Task.CompletedTask;

    /// <summary>A broker's node key.</summary>
    public static string BrokerNode(int id) =>
        BrokerPrefix + id.ToString(CultureInfo.InvariantCulture);

    /// <summary>
    /// Opens the node's branch, selects the node and, for a topic or group row, opens it as a
    /// double-click would; broker rows are only selected.
    /// </summary>
    public async Task GoToAsync(string node)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(node);

        string? branch = BranchOf(node);
        // Unknown keys and rows not in the current tree, such as ones hidden by the search or
        // groups not yet read, are ignored without an error.
        if (branch is null || (node != branch && !InTree(node)))
            return;

        // Goes through OpenAsync, so opening Groups this way starts and awaits the first group
        // read.
        await OpenAsync(new HashSet<string>(_expanded, StringComparer.Ordinal) { branch });
        await SelectAsync(node);
        if (node != branch)
            await OpenNodeAsync(node);
        // Renders explicitly, because this is called from outside and not from one of this
        // component's own event handlers.
        StateHasChanged();
    }

    /// <summary>
    /// Re-reads topics only; passing again false leaves the cluster description as it is.
    /// </summary>
    public async Task ReadTopicsAgainAsync()
    {
        await ReadAsync(again: false);
        StateHasChanged();
    }

    /// <summary>
    /// Opens the group deletion question from outside the tree; the flag travels into the
    /// GroupDeletion sent to the shell, and the group is not checked against the list.
    /// </summary>
    public void AskToDeleteGroup(string group)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(group);

        _deletingGroup = group;
        _deletingGroupAskedOutside = true;
        StateHasChanged();
    }

    /// <summary>
    /// Cancelling makes any read still out throw OperationCanceledException, which the read methods
    /// swallow only because _leaving has been cancelled.
    /// </summary>
    public void Dispose()
    {
        _leaving.Cancel();
        _leaving.Dispose();
    }

    protected override async Task OnParametersSetAsync()
    {
        // Acts only when the page passes a value different from the last one it passed, so a local
        // flip through the Filter menu stays in place unless the page sends a new value.
        if (_givenShowInternal != ShowInternalTopics)
        {
            _givenShowInternal = ShowInternalTopics;
            _showInternal = ShowInternalTopics;
            // Turning internal topics off can hide the selected topic, so the selection is checked
            // again.
            await KeepSelectionAsync();
        }

        // Re-rendering for the same connection keeps the tree, the search and the selection.
        if (_shownFor == ConnectionId)
            return;

        _shownFor = ConnectionId;
        _filter = string.Empty;
        _topics = null;
        _cluster = null;
        _refusal = null;
        _expanded = Opened(TopicsKey);
        _selected = null;
        _deleting = null;
        _purging = null;
        _renaming = null;
        _deletingGroup = null;
        // Bumping the group generation drops the answer of any group read still out for the old
        // connection, and its finally block leaves the new flags alone.
        _groupsReading++;
        _groupsAsked = false;
        _groupsBusy = false;
        _groupsLoader = false;
        _groups = null;
        _groupsRefusal = null;
        // The selection was cleared directly rather than through SelectAsync, so the empty path is
        // announced here.
        await OnPathChanged.InvokeAsync([]);
        // again true reads the cluster description as well as the topics.
        await ReadAsync(again: true);
    }

    /// <summary>
    /// Stores the search text, expands the branches that now hold matches, and drops a selection
    /// the search has hidden.
    /// </summary>
    private async Task FilterAsync(string filter)
    {
        _filter = filter;
        OpenWhatWasFound();
        await KeepSelectionAsync();

        // The first search loads groups so that their matches can appear; once they arrive, the
        // Groups branch is expanded again if anything matched.
        if (Searching && !_groupsAsked && !_groupsBusy)
        {
            await ReadGroupsAsync();
            OpenWhatWasFound();
        }
    }

    /// <summary>
    /// Only adds branches and never collapses one; clearing the search therefore leaves the
    /// branches as the search left them.
    /// </summary>
    private void OpenWhatWasFound()
    {
        if (!Searching)
            return;

        HashSet<string> expanded = new(_expanded, StringComparer.Ordinal);
        if (FoundTopics.Count > 0)
            expanded.Add(TopicsKey);
        if (FoundGroups is { Count: > 0 })
            expanded.Add(GroupsKey);
        _expanded = expanded;
    }

    private async Task PressInSearchAsync(KeyboardEventArgs pressed)
    {
        // Escape clears an active search and then moves focus to the tree, while ArrowDown moves
        // straight to the tree's first row.
        switch (pressed.Key)
        {
            case "Escape":
                if (Searching)
                    await FilterAsync(string.Empty);
                await FocusAsync();
                break;
            case "ArrowDown":
                if (_tree is not null)
                    await _tree.SelectFirstAsync();
                break;
        }
    }

    /// <summary>
    /// Runs on the tree's OnFind request; nothing happens before the search field has been
    /// captured.
    /// </summary>
    private Task FocusSearchAsync() => _search?.FocusAsync().AsTask() ?? Task.CompletedTask;

    private void OpenFilter() => _filterOpen = true;

    private void CloseFilter() => _filterOpen = false;

    /// <summary>
    /// Closes the popup before anything else, so choosing an unknown entry still dismisses it.
    /// </summary>
    private async Task ChooseFilterAsync(PopupLine chosen)
    {
        _filterOpen = false;
        if (chosen.Key != ShowInternalKey)
            return;

        // The selection is checked before the page hears the new value, so a hidden internal topic
        // stops being selected first.
        _showInternal = !_showInternal;
        await KeepSelectionAsync();
        await ShowInternalTopicsChanged.InvokeAsync(_showInternal);
    }

    /// <summary>
    /// With no keys it gives the empty set that Collapse All uses.
    /// </summary>
    private static HashSet<string> Opened(params string[] keys) => new(keys, StringComparer.Ordinal);

    /// <summary>
    /// "topic:orders" maps to "topics" and "broker:3" to "brokers"; placeholder keys such as
    /// "topics-none" lack a colon prefix and map to null.
    /// </summary>
    private static string? BranchOf(string key) => key switch
    {
        TopicsKey or GroupsKey or BrokersKey => key,
        _ when key.StartsWith(TopicPrefix, StringComparison.Ordinal) => TopicsKey,
        _ when key.StartsWith(GroupPrefix, StringComparison.Ordinal) => GroupsKey,
        _ when key.StartsWith(BrokerPrefix, StringComparison.Ordinal) => BrokersKey,
        _ => null,
    };

    /// <summary>
    /// Returns null for a null key or any other kind of key; a bare "topic:" yields an empty name.
    /// </summary>
    private static string? TopicOf(string? key) =>
        key?.StartsWith(TopicPrefix, StringComparison.Ordinal) == true ? key[TopicPrefix.Length..] : null;

    private static string? GroupOf(string? key) =>
        key?.StartsWith(GroupPrefix, StringComparison.Ordinal) == true ? key[GroupPrefix.Length..] : null;

    /// <summary>
    /// Returns null for rows that have no menu, such as the Groups and Brokers branches and
    /// placeholders, and OpenMenu refuses to open in that case.
    /// </summary>
    private IReadOnlyList<PopupCell>? MenuOf(string? key)
    {
        if (key == TopicsKey)
            return [new PopupLine { Key = NewTopicKey, Label = Text["Explorer_NewTopicMenu"] }];

        if (ListedGroup(key) is { } group)
        {
            PopupLine openGroup = new() { Key = OpenGroupKey, Label = Text["Explorer_OpenMenu"] };
            PopupLine copyId = Copy(CopyGroupIdKey, "Explorer_CopyGroupId");
            // Only groups in the Empty or Dead state get the delete entry, behind a separator.
            bool deletable = group.State is ConsumerGroupStateView.Empty or ConsumerGroupStateView.Dead;

            return deletable
                ? [openGroup, copyId, new PopupSeparator(), new PopupLine { Key = DeleteGroupKey, Label = Text["Explorer_DeleteGroupMenu"] }]
                : [openGroup, copyId];
        }

        if (ListedBroker(key) is not null)
            return [Copy(CopyAddressKey, "Explorer_CopyAddress")];

        // Looks the topic up in the full read list, so an internal topic resolves here even while
        // it is hidden.
        if (Listed(key) is not { } topic)
            return null;

        PopupLine openTopic = new() { Key = OpenTopicKey, Label = Text["Explorer_OpenMenu"] };
        PopupLine copyName = Copy(CopyNameKey, "Explorer_CopyName");

        return topic.IsInternal
            ? [openTopic, copyName]
            :
            [
                openTopic,
                new PopupLine { Key = ProduceKey, Label = Text["Explorer_ProduceMenu"] },
                new PopupLine { Key = AddPartitionsKey, Label = Text["Explorer_AddPartitionsMenu"] },
                new PopupLine { Key = RenameTopicKey, Label = Text["Explorer_RenameTopicMenu"] },
                copyName,
                new PopupSeparator(),
                new PopupLine { Key = PurgeTopicKey, Label = Text["Explorer_PurgeTopicMenu"] },
                new PopupLine { Key = DeleteTopicKey, Label = Text["Explorer_DeleteTopicMenu"] },
            ];
    }

    /// <summary>
    /// The specific copy entry becomes the only child of a shared Copy parent, so ChooseAsync
    /// receives the child's key.
    /// </summary>
    private PopupLine Copy(string key, string label) => new()
    {
        Key = CopyKey,
        Label = Text["Explorer_Copy"],
        Icon = "general/copy",
        Children = [new PopupLine { Key = key, Label = Text[label] }],
    };

    /// <summary>
    /// Matches by rebuilding each broker's key, against the fresh cluster when there is one and the
    /// shell's copy otherwise.
    /// </summary>
    private BrokerView? ListedBroker(string? key) =>
        key?.StartsWith(BrokerPrefix, StringComparison.Ordinal) ?? false
            ? (_cluster ?? Cluster).Brokers.FirstOrDefault(broker => BrokerNode(broker.Id) == key)
            : null;

    private TopicView? Listed(string? key)
    {
        string? name = TopicOf(key);
        return name is null ? null : _topics?.FirstOrDefault(topic => topic.Name == name);
    }

    private ConsumerGroupSummaryView? ListedGroup(string? key)
    {
        string? id = GroupOf(key);
        return id is null ? null : _groups?.FirstOrDefault(group => group.Id == id);
    }

    /// <summary>
    /// Tries topics first, then groups; branches, brokers and keys that are no longer listed do
    /// nothing.
    /// </summary>
    private Task OpenNodeAsync(string key) =>
        Listed(key) is { } topic ? OnOpenTopic.InvokeAsync(topic)
        : ListedGroup(key) is { } group ? OnOpenGroup.InvokeAsync(group)
        : Task.CompletedTask;

    /// <summary>
    /// Only records the row and the position; the menu itself is drawn by BuildRenderTree.
    /// </summary>
    private void OpenMenu(TreeMenuRequest asked)
    {
        if (MenuOf(asked.Key) is null)
            return;

        _menuFor = asked.Key;
        _menuAt = asked.Origin;
    }

    private void CloseMenu()
    {
        _menuFor = null;
        _menuAt = null;
    }

    private async Task ChooseAsync(PopupLine chosen)
    {
        // The key is captured first, because CloseMenu clears _menuFor.
        string? key = _menuFor;
        CloseMenu();

        switch (chosen.Key)
        {
            case NewTopicKey:
                OpenNewTopic();
                break;
            // The when guards re-resolve the key, so a topic that has left the list since the menu
            // opened gets no produce or add-partitions action.
            case OpenTopicKey or OpenGroupKey when key is not null:
                await OpenNodeAsync(key);
                break;
            case ProduceKey when Listed(key) is { } produced:
                await OnProduceMessage.InvokeAsync(produced);
                break;
            case AddPartitionsKey when Listed(key) is { } widened:
                await OnAddPartitions.InvokeAsync(widened);
                break;
            // Delete, purge and rename take the name from the key text alone, so they work without
            // looking the topic up.
            case DeleteTopicKey when TopicOf(key) is { } deleted:
                _deleting = deleted;
                break;
            case PurgeTopicKey when TopicOf(key) is { } purged:
                _purging = purged;
                break;
            case RenameTopicKey when TopicOf(key) is { } renamed:
                _renaming = renamed;
                break;
            case DeleteGroupKey when GroupOf(key) is { } group:
                _deletingGroup = group;
                _deletingGroupAskedOutside = false;
                break;
            case CopyNameKey when TopicOf(key) is { } name:
                await Clipboard.WriteTextAsync(name, _leaving.Token);
                break;
            case CopyGroupIdKey when GroupOf(key) is { } groupId:
                await Clipboard.WriteTextAsync(groupId, _leaving.Token);
                break;
            // The address uses the invariant culture, for example "host1:9092".
            case CopyAddressKey when ListedBroker(key) is { } broker:
                await Clipboard.WriteTextAsync(
                    string.Create(CultureInfo.InvariantCulture, $"{broker.Host}:{broker.Port}"),
                    _leaving.Token);
                break;
        }
    }

    private void OpenNewTopic() => _creating = true;

    private void CloseNewTopic() => _creating = false;

    /// <summary>
    /// Expands Topics, confirms, re-reads the topics, then selects the new topic only if it is in
    /// the tree, because the broker may not list it yet or the search may hide it.
    /// </summary>
    private async Task CreatedAsync(string name)
    {
        _creating = false;
        _expanded = new HashSet<string>(_expanded, StringComparer.Ordinal) { TopicsKey };
        Notifications.Succeed(Text["Explorer_Created", name]);
        await ReadAsync(again: false);
        if (InTree(TopicPrefix + name))
            await SelectAsync(TopicPrefix + name);
    }

    private void KeepTopic() => _deleting = null;

    private void ClosePurge() => _purging = null;

    /// <summary>
    /// The dialog reports whether anything changed even when it closes without a rename, and the
    /// topic list is re-read only in that case.
    /// </summary>
    private async Task CloseRenameAsync(bool changed)
    {
        _renaming = null;
        if (changed)
            await ReadAsync(again: false);
    }

    /// <summary>
    /// The new name is selected only if the re-read lists it, and the shell hears about the rename
    /// after the tree has settled.
    /// </summary>
    private async Task RenamedAsync(TopicRename renamed)
    {
        _renaming = null;
        _expanded = new HashSet<string>(_expanded, StringComparer.Ordinal) { TopicsKey };
        await ReadAsync(again: false);
        if (InTree(TopicPrefix + renamed.Target))
            await SelectAsync(TopicPrefix + renamed.Target);
        await OnTopicRenamed.InvokeAsync(renamed);
    }

    /// <summary>
    /// Clearing _deleting first closes the confirmation before the request goes out.
    /// </summary>
    private async Task DeleteAsync()
    {
        string? name = _deleting;
        if (name is null)
            return;

        _deleting = null;

        // The neighbour is taken from the visible non-internal topics before the deletion; for
        // example, deleting b from a, b, c selects c, deleting c selects b, and deleting a lone
        // topic selects the Topics branch.
        List<string> names = FoundTopics.Where(topic => !topic.IsInternal).Select(topic => topic.Name).ToList();
        int at = names.IndexOf(name);
        string? neighbour = at >= 0
            ? names.ElementAtOrDefault(at + 1) ?? names.ElementAtOrDefault(at - 1)
            : null;

        DeleteTopicAnswer answer = await Dispatcher.SendAsync<DeleteTopicAnswer>(new DeleteTopic(ConnectionId, name), _leaving.Token);
        // On a refusal the tree and the selection are left as they are, and the notification
        // carries a link that copies the reason.
        if (!answer.IsDeleted)
        {
            string why = WhyNotDeleted(answer);
            Notifications.Fail(Text["Explorer_DeleteFailed", name], why, CopyOf(why));
            return;
        }

        Notifications.Succeed(Text["Explorer_Deleted", name]);
        await OnTopicDeleted.InvokeAsync(name);
        await ReadAsync(again: false);
        await SelectAsync(neighbour is null ? TopicsKey : TopicPrefix + neighbour);
    }

    /// <summary>
    /// A general refusal takes precedence, then the topic's own reasons, then the broker's detail,
    /// then a fixed message.
    /// </summary>
    private string WhyNotDeleted(DeleteTopicAnswer? answer) => answer switch
    {
        { Refusal: { } refusal } => RefusalMessage.Worded(Refusals, refusal),
        { Refused.Reason: TopicRefusalReason.Internal } => Text["Explorer_Internal"],
        { Refused.Reason: TopicRefusalReason.DeletionDisabled } => Text["Explorer_DeletionDisabled"],
        { Refused.Detail: { } detail } when !string.IsNullOrWhiteSpace(detail) => Text["Explorer_DeleteRefusedWhy", detail],
        _ => Text["Explorer_DeleteRefused"],
    };

    /// <summary>
    /// Gives no link for a blank reason; the copy runs with no cancellation token.
    /// </summary>
    private IReadOnlyList<NotificationLink> CopyOf(string? why) =>
        string.IsNullOrWhiteSpace(why)
            ? []
            : [new NotificationLink
            {
                Label = Text["Explorer_CopyError"],
                OnClick = EventCallback.Factory.Create(this, () => Clipboard.WriteTextAsync(why, CancellationToken.None)),
            }];

    private void KeepGroup() => _deletingGroup = null;

    /// <summary>
    /// The question closes as soon as the user confirms; whether it was asked from outside is
    /// packed into the deletion before the request.
    /// </summary>
    private async Task DeleteGroupAsync()
    {
        string? group = _deletingGroup;
        if (group is null)
            return;

        _deletingGroup = null;
        GroupDeletion deletion = new() { Group = group, AskedOutside = _deletingGroupAskedOutside };

        DeleteConsumerGroupAnswer? answer = await Dispatcher.SendAsync<DeleteConsumerGroupAnswer>(new DeleteConsumerGroup(ConnectionId, group), _leaving.Token);
        // A null answer ends the method with no notification.
        if (answer is null)
            return;

        if (answer.IsDeleted)
        {
            Notifications.Succeed(Text["Explorer_GroupDeleted", group]);
            await ForgetGroupAsync(group);
            await OnGroupDeleted.InvokeAsync(deletion);
        }
        else if (answer.Refusal is { Reason: ConsumerGroupRefusalReason.HasMembers })
        {
            Notifications.Fail(Text["Explorer_GroupHasMembers", group], null);
            await OnGroupChanged.InvokeAsync(deletion);
            await ReadGroupsAsync();
        }
        else if (answer.Refusal is { } refusal)
        {
            string? why = WhyGroupNotDeleted(refusal);
            Notifications.Fail(Text["Explorer_GroupDeleteFailed", group], why, CopyOf(why));
        }
    }

    /// <summary>
    /// Removes the group locally without a re-read, and moves the selection to a neighbour only if
    /// the deleted group was the one selected.
    /// </summary>
    private async Task ForgetGroupAsync(string group)
    {
        IReadOnlyList<ConsumerGroupSummaryView> found = FoundGroups ?? [];
        int at = found.ToList().FindIndex(listed => listed.Id == group);
        // Works like the topic neighbour: with visible groups x, y and z, deleting y selects z and
        // deleting z selects y.
        ConsumerGroupSummaryView? neighbour = at >= 0
            ? found.ElementAtOrDefault(at + 1) ?? found.ElementAtOrDefault(at - 1)
            : null;

        _groups = [.. (_groups ?? []).Where(listed => listed.Id != group)];

        if (_selected == GroupPrefix + group)
            await SelectAsync(neighbour is null ? GroupsKey : GroupPrefix + neighbour.Id);
    }

    /// <summary>
    /// Returns null when there is no detail to show; the failure notification then carries no
    /// reason and no copy link.
    /// </summary>
    private string? WhyGroupNotDeleted(ConsumerGroupRefusal refusal) => refusal.Reason switch
    {
        ConsumerGroupRefusalReason.Denied => Text["Explorer_GroupDeleteDenied", refusal.Detail],
        ConsumerGroupRefusalReason.TimedOut => Text["Explorer_GroupDeleteTimedOut"],
        _ => string.IsNullOrWhiteSpace(refusal.Detail) ? null : refusal.Detail,
    };

    /// <summary>
    /// The search text is passed as Highlight only while searching, and the hint switches between
    /// singular and plural partition wording.
    /// </summary>
    private TreeItem Topic(TopicView topic, bool firstInternal) => new()
    {
        Key = TopicPrefix + topic.Name,
        Text = topic.Name,
        Highlight = Searching ? _filter : null,
        Icon = "toolwindow/messages",
        Hint = topic.Partitions == 1 ? Text["Explorer_PartitionsOne"] : Text["Explorer_PartitionsMany", topic.Partitions],
        SeparatorBefore = firstInternal,
    };

    private TreeItem Group(ConsumerGroupSummaryView group) => new()
    {
        Key = GroupPrefix + group.Id,
        Text = group.Id,
        Highlight = Searching ? _filter : null,
        Icon = "general/groups",
        Hint = GroupStates.Worded(States, group.State),
    };

    /// <summary>
    /// Becomes the tooltip on the failed groups row; reasons other than Denied and TimedOut show
    /// the refusal's detail.
    /// </summary>
    private string WhyNotListed(ConsumerGroupRefusal refusal) => refusal.Reason switch
    {
        ConsumerGroupRefusalReason.Denied => Text["Explorer_GroupsDenied"],
        ConsumerGroupRefusalReason.TimedOut => Text["Explorer_GroupsTimedOut"],
        _ => Text["Explorer_GroupsWhy", refusal.Detail],
    };

    /// <summary>
    /// Works like ReadAsync for groups; the connection is captured so a later ConnectionId change
    /// does not alter which cluster this read asks.
    /// </summary>
    private async Task ReadGroupsAsync()
    {
        int reading = ++_groupsReading;
        Guid connection = ConnectionId;
        // Asked stays true from now on, so Refresh reads groups again and a search does not start
        // a second first read.
        _groupsAsked = true;
        _groupsBusy = true;
        _groupsRefusal = null;

        try
        {
            Task<ConsumerGroupsAnswer> answer = Dispatcher.QueryAsync<ConsumerGroupsAnswer>(new ListConsumerGroups(connection), _leaving.Token);
            // WhenAny waits for the answer or the delay, whichever comes first; if leaving cancels
            // the delay, WhenAny still returns, and the await on the answer then throws.
            await Task.WhenAny(answer, Task.Delay(LoaderDelay, Clock, _leaving.Token));
            // The loader turns on only if the answer is still out after the delay and no newer
            // read has replaced this one.
            if (!answer.IsCompleted && reading == _groupsReading)
            {
                _groupsLoader = true;
                StateHasChanged();
            }

            ConsumerGroupsAnswer read = await answer;
            // A newer read or a connection change has taken over, so this answer is dropped.
            if (reading != _groupsReading)
                return;

            _groups = read.Groups;
            _groupsRefusal = read.Refusal;
            await KeepSelectionAsync();
        }
        catch (OperationCanceledException) when (_leaving.IsCancellationRequested)
        {
        }
        finally
        {
            // Only the current read clears busy and the loader, so a superseded read cannot switch
            // off a newer read's spinner.
            if (reading == _groupsReading)
            {
                _groupsBusy = false;
                _groupsLoader = false;
            }
        }
    }

    /// <summary>
    /// With both usage and the controller role, the hint joins them through Explorer_BrokerHint;
    /// otherwise it shows whichever one exists, and the tooltip is set only when there is usage.
    /// </summary>
    private TreeItem Broker(BrokerView broker, int? controller)
    {
        string? usage = Usage(broker);
        string? role = broker.Id == controller ? Text["Explorer_Controller"].Value : null;
        string? hint = usage is not null && role is not null
            ? Text["Explorer_BrokerHint", usage, role].Value
            : usage ?? role;

        return new TreeItem
        {
            Key = BrokerNode(broker.Id),
            Text = Text["Explorer_Broker", broker.Id, broker.Host, broker.Port],
            Icon = "server",
            Hint = hint,
            Title = usage is null ? null : hint,
        };
    }

    /// <summary>
    /// The free share is rounded to a whole percent, for example 123 free of 500 gives 24.6 and
    /// then "25"; the total must be above 0 for the percentage to appear.
    /// </summary>
    private string? Usage(BrokerView broker) => broker switch
    {
        { SizeShown: null } => null,
        { SizeShown: { } size, DiskTotal: long total and > 0, DiskFree: long free } =>
            Text["Explorer_BrokerUsageFree", size, Math.Round(100d * free / total).ToString("0", CultureInfo.CurrentCulture)],
        { SizeShown: { } size } => size,
    };

    /// <summary>
    /// Always reads topics, and reads the cluster description alongside only when again is true;
    /// both queries start before either is awaited.
    /// </summary>
    private async Task ReadAsync(bool again)
    {
        int reading = ++_reading;
        Guid connection = ConnectionId;
        _refusal = null;

        try
        {
            Task<TopicsAnswer> topics = Dispatcher.QueryAsync<TopicsAnswer>(new ListTopics(connection), _leaving.Token);
            Task<DescribeClusterAnswer>? cluster = again
                ? Dispatcher.QueryAsync<DescribeClusterAnswer>(new DescribeCluster(connection), _leaving.Token)
                : null;

            await Task.WhenAny(topics, Task.Delay(LoaderDelay, Clock, _leaving.Token));
            // Same rule as the groups read: the loader appears only after the delay, and only for
            // the current read.
            if (!topics.IsCompleted && reading == _reading)
            {
                _loading = true;
                StateHasChanged();
            }

            TopicsAnswer listed = await topics;
            if (reading != _reading)
                return;

            // Topics are applied and rendered before the cluster answer is awaited, so a slow
            // DescribeCluster does not hold the tree back.
            Apply(listed);
            _loading = false;
            await KeepSelectionAsync();

            if (cluster is null)
                return;

            StateHasChanged();
            DescribeClusterAnswer described = await cluster;
            // The cluster answer gets its own staleness check, because another read may have
            // started while it was out.
            if (reading != _reading)
                return;

            await ApplyAsync(described);
            await KeepSelectionAsync();
            StateHasChanged();
        }
        catch (OperationCanceledException) when (_leaving.IsCancellationRequested)
        {
        }
        finally
        {
            // Only the current read clears the loader, for the same reason as in the groups read.
            if (reading == _reading)
                _loading = false;
        }
    }

    /// <summary>
    /// A refusal keeps the earlier topic list, so the tree stays up under the error banner.
    /// </summary>
    private void Apply(TopicsAnswer answer)
    {
        if (answer.Topics is { } topics)
            _topics = topics;
        else
            _refusal = answer.Refusal;
    }

    /// <summary>
    /// Reports the fresh cluster to the shell; a cluster refusal is shown only when the topic read
    /// has not already set one.
    /// </summary>
    private async Task ApplyAsync(DescribeClusterAnswer answer)
    {
        if (answer.Cluster is { } cluster)
        {
            _cluster = cluster;
            await OnClusterRead.InvokeAsync(cluster);
        }
        else if (_refusal is null)
        {
            _refusal = answer.Refusal;
        }
    }

    /// <summary>
    /// Runs after reads, searches and toggles; a selected node that disappeared sets the selection
    /// to null and announces an empty path.
    /// </summary>
    private async Task KeepSelectionAsync()
    {
        if (_selected is { } selected && !InTree(selected))
            await SelectAsync(null);
    }

    /// <summary>
    /// Searches the freshly built items recursively, so branches, placeholders and rows all count,
    /// under the current search and toggle.
    /// </summary>
    private bool InTree(string key)
    {
        return Holds(Items);

        bool Holds(IReadOnlyList<TreeItem> items) =>
            items.Any(item => item.Key == key || (item.Children is { } children && Holds(children)));
    }

    /// <summary>
    /// Groups are read again only if they were read before, so Refresh never starts the first group
    /// read.
    /// </summary>
    private Task RefreshAsync() =>
        Task.WhenAll(ReadAsync(again: true), _groupsAsked ? ReadGroupsAsync() : Task.CompletedTask);

    private async Task CollapseAllAsync()
    {
        // Collapsing hides every leaf, so a selected leaf moves up to its branch; a selected
        // branch stays selected.
        _expanded = Opened();

        if (_selected?.StartsWith(TopicPrefix, StringComparison.Ordinal) ?? false)
            await SelectAsync(TopicsKey);
        else if (_selected?.StartsWith(GroupPrefix, StringComparison.Ordinal) ?? false)
            await SelectAsync(GroupsKey);
        else if (_selected?.StartsWith(BrokerPrefix, StringComparison.Ordinal) ?? false)
            await SelectAsync(BrokersKey);
    }

    /// <summary>
    /// Opening Groups for the first time starts the group read; the new expansion is stored first,
    /// so the branch opens showing its loading row.
    /// </summary>
    private Task OpenAsync(IReadOnlySet<string> expanded)
    {
        bool groupsOpened = expanded.Contains(GroupsKey) && !_expanded.Contains(GroupsKey);
        _expanded = expanded;

        if (!groupsOpened || _groups is not null || _groupsBusy)
            return Task.CompletedTask;

        return ReadGroupsAsync();
    }

    /// <summary>
    /// Every selection change made through the tree or through code is reported to the shell from
    /// here.
    /// </summary>
    private Task SelectAsync(string? key)
    {
        _selected = key;
        return OnPathChanged.InvokeAsync(PathOf(key));
    }

    /// <summary>
    /// "topic:orders" gives Topics then "orders", and "broker:3" gives Brokers then "3"; an
    /// unrecognised key gives an empty path.
    /// </summary>
    private IReadOnlyList<ExplorerLevel> PathOf(string? key)
    {
        if (key is null)
            return [];

        if (key is TopicsKey or GroupsKey or BrokersKey)
            return [BranchLevel(key)];

        if (GroupOf(key) is { } group)
            return [BranchLevel(GroupsKey), new ExplorerLevel { Node = key, Text = group }];

        if (TopicOf(key) is { } topic)
            return [BranchLevel(TopicsKey), new ExplorerLevel { Node = key, Text = topic }];

        if (key.StartsWith(BrokerPrefix, StringComparison.Ordinal))
            return [BranchLevel(BrokersKey), new ExplorerLevel { Node = key, Text = key[BrokerPrefix.Length..] }];

        return [];
    }

    /// <summary>
    /// The Groups breadcrumb uses its own wording, different from the tree's branch label.
    /// </summary>
    private ExplorerLevel BranchLevel(string branch) => new()
    {
        Node = branch,
        Text = branch switch
        {
            TopicsKey => Text["Explorer_Topics"],
            GroupsKey => Text["Explorer_GroupsCrumb"],
            _ => Text["Explorer_Brokers"],
        },
    };

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed per source position because the renderer diffs by them; the
        // window's toolbar and body fragments use 11 to 37 and 39 to 77, and the overlays that
        // follow continue from 78.
        builder.OpenComponent<ToolWindow>(0);
        builder.AddComponentParameter(1, "Id", Id);
        builder.AddComponentParameter(2, "Placement", Placement);
        builder.AddComponentParameter(3, "Size", Size);
        builder.AddComponentParameter(4, "Maximized", Maximized);
        builder.AddComponentParameter(5, "Hidden", Hidden);
        builder.AddComponentParameter(6, "Title", Text["Explorer_Title"].Value);
        builder.AddComponentParameter(7, "OnOptions", EventCallback.Factory.Create(this, OnOptions));
        builder.AddComponentParameter(8, "OnHeaderDoubleClick", EventCallback.Factory.Create(this, OnHeaderDoubleClick));
        builder.AddComponentParameter(9, "OnEscape", EventCallback.Factory.Create(this, OnEscape));
        builder.AddAttribute(10, "Toolbar", new RenderFragment(Toolbar));
        builder.AddAttribute(38, "ChildContent", new RenderFragment(Body));
        builder.CloseComponent();

        // MenuOf is checked again here, so a menu whose row has disappeared since it opened is not
        // drawn.
        if (_menuAt is { } origin && MenuOf(_menuFor) is { } menu)
        {
            builder.OpenComponent<ContextMenu>(78);
            builder.AddComponentParameter(79, "Items", menu);
            builder.AddComponentParameter(80, "Label", Text["Explorer_Menu"].Value);
            builder.AddComponentParameter(81, "Origin", origin);
            builder.AddComponentParameter(82, "OnChoose", EventCallback.Factory.Create<PopupLine>(this, ChooseAsync));
            builder.AddComponentParameter(83, "OnClose", EventCallback.Factory.Create(this, CloseMenu));
            builder.CloseComponent();
        }

        if (_filterOpen)
        {
            builder.OpenComponent<ContextMenu>(84);
            builder.AddComponentParameter(85, "Items", FilterMenu);
            builder.AddComponentParameter(86, "Label", Text["Explorer_FilterMenu"].Value);
            // The popup is anchored to the toolbar button that carries the TheFilter id.
            builder.AddComponentParameter(87, "Origin", PopupOrigin.Beside(TheFilter));
            builder.AddComponentParameter(88, "OnChoose", EventCallback.Factory.Create<PopupLine>(this, ChooseFilterAsync));
            builder.AddComponentParameter(89, "OnClose", EventCallback.Factory.Create(this, CloseFilter));
            builder.CloseComponent();
        }

        if (_creating)
        {
            builder.OpenComponent<TopicDialog>(90);
            builder.AddComponentParameter(91, "ConnectionId", ConnectionId);
            // The dialog receives the broker count from the fresh read when there is one.
            builder.AddComponentParameter(92, "Brokers", (_cluster ?? Cluster).Brokers.Count);
            builder.AddComponentParameter(93, "OnCreated", EventCallback.Factory.Create<string>(this, CreatedAsync));
            builder.AddComponentParameter(94, "OnCancel", EventCallback.Factory.Create(this, CloseNewTopic));
            builder.CloseComponent();
        }

        // The dialog's close and its Cancel button both call KeepTopic, and only the confirm
        // button calls DeleteAsync.
        if (_deleting is { } deleting)
        {
            builder.OpenComponent<Alert>(95);
            builder.AddComponentParameter(96, "Kind", AlertKind.Warning);
            builder.AddComponentParameter(97, "Title", Text["Explorer_DeleteTitle", deleting].Value);
            builder.AddComponentParameter(98, "OnCancel", EventCallback.Factory.Create(this, KeepTopic));
            builder.AddAttribute(99, "ChildContent", new RenderFragment(text =>
                text.AddContent(100, Text["Explorer_DeleteText"].Value)));
            builder.AddAttribute(101, "Buttons", new RenderFragment(buttons =>
            {
                buttons.OpenComponent<Button>(102);
                buttons.AddComponentParameter(103, "OnClick", EventCallback.Factory.Create(this, KeepTopic));
                buttons.AddAttribute(104, "ChildContent", new RenderFragment(label =>
                    label.AddContent(105, Text["Explorer_DeleteCancel"].Value)));
                buttons.CloseComponent();
                buttons.AddMarkupContent(106, "\n            ");
                buttons.OpenComponent<Button>(107);
                buttons.AddComponentParameter(108, "Variant", ButtonVariant.Primary);
                buttons.AddComponentParameter(109, "OnClick", EventCallback.Factory.Create(this, DeleteAsync));
                buttons.AddAttribute(110, "ChildContent", new RenderFragment(label =>
                    label.AddContent(111, Text["Explorer_DeleteConfirm"].Value)));
                buttons.CloseComponent();
            }));
            builder.CloseComponent();
        }

        if (_purging is { } purging)
        {
            builder.OpenComponent<PurgeAlert>(112);
            builder.AddComponentParameter(113, "ConnectionId", ConnectionId);
            builder.AddComponentParameter(114, "Topic", purging);
            // The lambda captures the topic name in force when this render ran and forwards it to
            // the shell.
            builder.AddComponentParameter(115, "OnPurged", EventCallback.Factory.Create(this, () => OnTopicPurged.InvokeAsync(purging)));
            builder.AddComponentParameter(116, "OnClose", EventCallback.Factory.Create(this, ClosePurge));
            builder.CloseComponent();
        }

        if (_renaming is { } renaming)
        {
            builder.OpenComponent<RenameTopicDialog>(117);
            builder.AddComponentParameter(118, "ConnectionId", ConnectionId);
            builder.AddComponentParameter(119, "Topic", renaming);
            builder.AddComponentParameter(120, "OnRenamed", EventCallback.Factory.Create<TopicRename>(this, RenamedAsync));
            builder.AddComponentParameter(121, "OnClose", EventCallback.Factory.Create<bool>(this, CloseRenameAsync));
            builder.CloseComponent();
        }

        // Set either by the context menu or by AskToDeleteGroup; confirming runs DeleteGroupAsync.
        if (_deletingGroup is { } deletingGroup)
        {
            builder.OpenComponent<Alert>(122);
            builder.AddComponentParameter(123, "Kind", AlertKind.Warning);
            builder.AddComponentParameter(124, "Title", Text["Explorer_DeleteGroupTitle", deletingGroup].Value);
            builder.AddComponentParameter(125, "OnCancel", EventCallback.Factory.Create(this, KeepGroup));
            builder.AddAttribute(126, "ChildContent", new RenderFragment(text =>
                text.AddContent(127, Text["Explorer_DeleteGroupText"].Value)));
            builder.AddAttribute(128, "Buttons", new RenderFragment(buttons =>
            {
                buttons.OpenComponent<Button>(129);
                buttons.AddComponentParameter(130, "OnClick", EventCallback.Factory.Create(this, KeepGroup));
                buttons.AddAttribute(131, "ChildContent", new RenderFragment(label =>
                    label.AddContent(132, Text["Explorer_DeleteCancel"].Value)));
                buttons.CloseComponent();
                buttons.AddMarkupContent(133, "\n            ");
                buttons.OpenComponent<Button>(134);
                buttons.AddComponentParameter(135, "Variant", ButtonVariant.Primary);
                buttons.AddComponentParameter(136, "OnClick", EventCallback.Factory.Create(this, DeleteGroupAsync));
                buttons.AddAttribute(137, "ChildContent", new RenderFragment(label =>
                    label.AddContent(138, Text["Explorer_DeleteConfirm"].Value)));
                buttons.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }

    private void Toolbar(RenderTreeBuilder bar)
    {
        // The small toolbar loader covers a re-read over an existing tree; the first load uses the
        // body loader instead.
        if (_loading && _topics is not null)
        {
            bar.OpenElement(11, "span");
            bar.AddAttribute(12, "class", "explorer-reading");
            bar.AddAttribute(13, Scope);
            bar.OpenComponent<Loader>(14);
            bar.CloseComponent();
            bar.CloseElement();
        }

        bar.OpenComponent<ToolbarButton>(15);
        bar.AddComponentParameter(16, "Label", Text["Explorer_NewTopic"].Value);
        bar.AddComponentParameter(17, "Icon", "general/add");
        bar.AddComponentParameter(18, "OnClick", EventCallback.Factory.Create(this, OpenNewTopic));
        bar.CloseComponent();
        bar.AddMarkupContent(19, "\n        ");
        bar.OpenComponent<ToolbarButton>(20);
        bar.AddComponentParameter(21, "Label", Text["Explorer_Refresh"].Value);
        bar.AddComponentParameter(22, "Icon", "general/refresh");
        bar.AddComponentParameter(23, "OnClick", EventCallback.Factory.Create(this, RefreshAsync));
        bar.CloseComponent();
        bar.AddMarkupContent(24, "\n        ");
        bar.OpenComponent<ToolbarButton>(25);
        bar.AddComponentParameter(26, "Label", Text["Explorer_CollapseAll"].Value);
        bar.AddComponentParameter(27, "Icon", "general/collapseAll");
        bar.AddComponentParameter(28, "OnClick", EventCallback.Factory.Create(this, CollapseAllAsync));
        bar.CloseComponent();
        bar.AddMarkupContent(29, "\n        ");
        bar.OpenComponent<ToolbarButton>(30);
        // This id is what the Filter popup anchors to, and aria-expanded follows _filterOpen.
        bar.AddComponentParameter(31, "id", TheFilter);
        bar.AddComponentParameter(32, "Label", Text["Explorer_Filter"].Value);
        bar.AddComponentParameter(33, "Icon", "general/filter");
        bar.AddComponentParameter(34, "Dropdown", true);
        bar.AddComponentParameter(35, "aria-haspopup", "menu");
        bar.AddComponentParameter(36, "aria-expanded", _filterOpen ? "true" : "false");
        bar.AddComponentParameter(37, "OnClick", EventCallback.Factory.Create(this, OpenFilter));
        bar.CloseComponent();
    }

    private void Body(RenderTreeBuilder body)
    {
        // The search box is always present, even before any topics have been read.
        body.OpenElement(39, "div");
        body.AddAttribute(40, "class", "explorer-search");
        body.AddAttribute(41, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, PressInSearchAsync));
        // Keys pressed in the search box stop here, so they are not handled again by ancestors'
        // keydown handlers.
        body.AddEventStopPropagationAttribute(42, "onkeydown", true);
        body.AddAttribute(43, Scope);
        body.OpenComponent<SearchField>(44);
        body.AddComponentParameter(45, "Flat", true);
        body.AddComponentParameter(46, "Value", _filter);
        body.AddComponentParameter(47, "ValueChanged", EventCallback.Factory.Create<string>(this, FilterAsync));
        body.AddComponentParameter(48, "Placeholder", Text["Explorer_Search"].Value);
        body.AddComponentParameter(49, "aria-label", Text["Explorer_SearchLabel"]);
        body.AddComponentReferenceCapture(50, field => _search = (SearchField)field);
        body.CloseComponent();
        body.CloseElement();

        // A refusal banner's Try again runs a full refresh, including the groups if they have been
        // read before.
        if (_refusal is { } refusal)
        {
            body.OpenElement(51, "div");
            body.AddAttribute(52, "class", "explorer-banner");
            body.AddAttribute(53, Scope);
            body.OpenComponent<Banner>(54);
            body.AddComponentParameter(55, "Kind", BannerKind.Error);
            body.AddComponentParameter(56, "Inline", true);
            body.AddComponentParameter(57, "PrimaryAction", Text["Explorer_TryAgain"].Value);
            body.AddComponentParameter(58, "OnPrimaryAction", EventCallback.Factory.Create(this, RefreshAsync));
            body.AddAttribute(59, "ChildContent", new RenderFragment(message =>
            {
                message.OpenComponent<RefusalMessage>(60);
                message.AddComponentParameter(61, "Refusal", refusal);
                message.CloseComponent();
            }));
            body.CloseComponent();
            body.CloseElement();
        }

        // Once a topic list exists the tree is shown and the method returns; the body loader is
        // only for the time before the first list.
        if (_topics is not null)
        {
            body.OpenComponent<Tree>(62);
            body.AddComponentParameter(63, "Id", TheTree);
            body.AddComponentParameter(64, "Label", Text["Explorer_Title"].Value);
            body.AddComponentParameter(65, "Items", Items);
            body.AddComponentParameter(66, "Expanded", _expanded);
            body.AddComponentParameter(67, "ExpandedChanged", EventCallback.Factory.Create<IReadOnlySet<string>>(this, OpenAsync));
            body.AddComponentParameter(68, "Selected", _selected);
            body.AddComponentParameter(69, "SelectedChanged", EventCallback.Factory.Create<string>(this, SelectAsync));
            body.AddComponentParameter(70, "OnActivate", EventCallback.Factory.Create<string>(this, OpenNodeAsync));
            body.AddComponentParameter(71, "OnMenu", EventCallback.Factory.Create<TreeMenuRequest>(this, OpenMenu));
            body.AddComponentParameter(72, "OnFind", EventCallback.Factory.Create(this, FocusSearchAsync));
            body.AddComponentReferenceCapture(73, tree => _tree = (Tree)tree);
            body.CloseComponent();
            return;
        }

        // Before the delay elapses, or after a first read that failed, nothing but the search box
        // and any banner is drawn.
        if (_loading)
        {
            body.OpenElement(74, "div");
            body.AddAttribute(75, "class", "explorer-loading");
            body.AddAttribute(76, Scope);
            body.OpenComponent<Loader>(77);
            body.CloseComponent();
            body.CloseElement();
        }
    }

    /// <summary>
    /// Each overlay state: create is a flag, and the others name the topic or group whose dialog is
    /// open, with null meaning closed.
    /// </summary>
    private bool _creating;
    private string? _deleting;
    private string? _purging;
    private string? _renaming;
    private string? _deletingGroup;

    /// <summary>
    /// Whether the question on screen was asked from outside this tree.
    /// </summary>
    private bool _deletingGroupAskedOutside;

    /// <summary>
    /// Generation number of the newest group read, also bumped on a connection change to drop late
    /// answers.
    /// </summary>
    private int _groupsReading;
    private bool _groupsAsked;
    /// <summary>
    /// Busy runs from the start to the end of the current group read, while the loader flag turns
    /// on only once that read outlasts LoaderDelay.
    /// </summary>
    private bool _groupsBusy;
    private bool _groupsLoader;
    /// <summary>
    /// Group list and refusal from the latest current read; the list shrinks locally when a group
    /// is deleted.
    /// </summary>
    private IReadOnlyList<ConsumerGroupSummaryView>? _groups;
    private ConsumerGroupRefusal? _groupsRefusal;
}
