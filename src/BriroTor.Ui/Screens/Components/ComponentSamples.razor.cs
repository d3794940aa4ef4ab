/*
 * Supplies the fixtures and handlers for a gallery page that renders interface primitives with
 * sample data. Mutable instance fields hold each sample's interactive state, such as the selected
 * tab, the open tree nodes, the search text and the resizable width. Computed properties rebuild
 * their item lists from those fields and the localizer on every read, so a handler that changes a
 * field changes what the markup shows on the next render. Static arrays hold fixed sample data,
 * and several static initializers read earlier ones, so their textual order matters.
 */
using System.Diagnostics.CodeAnalysis;
using BriroTor.Contracts.Groups;
using BriroTor.Contracts.Layout;
using BriroTor.Contracts.Messages;
using BriroTor.Contracts.Topics;
using BriroTor.Application.Layout;
using BriroTor.Ui.Components.Feedback;
using BriroTor.Ui.Components.Groups;
using BriroTor.Ui.Components.Overlays;
using BriroTor.Ui.Components.Shell;
using BriroTor.Ui.Components.Trees;
using BriroTor.Ui.Primitives.Feedback;
using BriroTor.Ui.Primitives.Inputs;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;

namespace BriroTor.Ui.Screens.Components;

/// <summary>
///     Sections of the interface primitives, each shown in its variants side by side with sample data.
/// </summary>
public sealed partial class ComponentSamples : ComponentBase
{
    /// <summary>
    /// Prefixes the element ids and status keys derived below, which ties panel ids, ResizableId
    /// and status keys to this instance.
    /// </summary>
    [Parameter, EditorRequired]
    public required string Id { get; set; }

    /// <summary>
    /// Resolves every localized label used by the fixtures below.
    /// </summary>
    [Inject]
    private IStringLocalizer<ComponentSamples> Text { get; set; } = null!;

    /// <summary>
    /// Passed to GroupStates.Worded so the tree sample's group hints use the same wording as real
    /// group states.
    /// </summary>
    [Inject]
    private IStringLocalizer<GroupStates> States { get; set; } = null!;

    /// <summary>
    /// Counts presses from Press and Choose; incrementing it is the only effect that the sample
    /// buttons, links and menu lines have.
    /// </summary>
    private int _pressed;
    /// <summary>
    /// Starts on "orders", the second topic, so the sample shows a selected tab that is not the
    /// first.
    /// </summary>
    private string? _tabSelected = TheTopics[1];
    /// <summary>
    /// Starts on the second entry, prod-events, which is also the connection TheOpen marks as open.
    /// </summary>
    private Guid? _connectionSelected = TheEntries[1].Id;
    private string _section = "messages";
    private const string TheOtherConfigs = "segment.ms=600000";
    /// <summary>
    /// The spread copies TheTopics into a new list, so CloseSampleTab can remove items without
    /// touching the shared static array.
    /// </summary>
    private List<string> _tabs = [.. TheTopics];
    private string _partition = "all";
    private string _start = "Latest";
    private bool _stripeOpen = true;

    /// <summary>
    /// Holds the keys of expanded tree nodes, matched ordinally against TreeItem keys; "topics" and
    /// "groups" start open while "brokers" starts closed.
    /// </summary>
    private IReadOnlySet<string> _treeOpen = new HashSet<string>(StringComparer.Ordinal)
    {
        "topics",
        "groups"
    };

    private string? _treeSelected;
    private string _search = string.Empty;
    private string? _busy;
    private string _mechanism = TheMechanisms[0];
    private bool _advancedOpen = true;
    private string _retentionUnit = "days";
    private string _cleanup = TheCleanups[1];
    private bool _notificationExpanded;
    /// <summary>
    /// Starts on "local", the first sample connection.
    /// </summary>
    private string _selected = TheConnections[0].Name;
    private bool _resizableOpen = true;
    /// <summary>
    /// Starts at the default width of the unmeasured explorer limits; FitResizable later narrows
    /// only the limits, not this value.
    /// </summary>
    private int _resizableWidth = ToolWindowSizing.ClusterExplorerUnmeasured(ExplorerSide.Left).Default;
    private ToolWindowLimits _resizableLimits = ToolWindowSizing.ClusterExplorerUnmeasured(ExplorerSide.Left);
    private string ResizableId => Id + "-resizable-tool-window";
    /// <summary>
    /// Math.Clamp throws when its minimum exceeds its maximum, so Math.Max lifts the upper bound to
    /// the minimum first. For example, with Minimum 200 and Maximum 150 the range becomes 200 to
    /// 200 and the width shown is 200.
    /// </summary>
    private int ResizableWidth => Math.Clamp(_resizableWidth, _resizableLimits.Minimum, Math.Max(_resizableLimits.Minimum, _resizableLimits.Maximum));
    private string? _statusSelected;
    /// <summary>
    /// Starts as a 320 by 180 window at 48, 40 inside the 560 by 280 area.
    /// </summary>
    private FloatingBoundsView _floatingSample = new() { X = 48, Y = 40, Width = 320, Height = 180 };
    private AreaSize _floatingArea = new() { Width = 560, Height = 280 };
    /// <summary>
    /// Passes the stored bounds through FloatingWithin on every read, so what is shown is fitted to
    /// the area even if the stored bounds are not.
    /// </summary>
    private FloatingBoundsView FloatingSampleShown => ToolWindowSizing.FloatingWithin(_floatingSample, _floatingArea.Width, _floatingArea.Height);

    /// <summary>
    /// Rebuilt on every read so the connection lines follow _search. An empty search matches every
    /// line, because Contains with an empty string is true. Shortcuts are picked by position before
    /// the filter runs, so searching "prod" leaves only prod-events, which still shows ⌘2.
    /// TheShortcuts must be at least as long as TheConnections, or the indexer throws.
    /// </summary>
    private IReadOnlyList<PopupCell> PopupCells
    {
        [SuppressMessage(
            "Maintainability",
            "CA1506",
            Justification = "A sample builds its whole fixture in one expression so the variant reads in one place.")]
        get => [
            new PopupHeader { Text = Text["ComponentSamples_PopupHeader"] },
            new PopupSearch { Placeholder = Text["ComponentSamples_PopupSearch"], Value = _search },
            .. TheConnections.Select((connection, index) => new PopupLine { Key = connection.Name, Label = connection.Name, Shortcut = TheShortcuts[index] })
                .Where(line => line.Label.Contains(_search, StringComparison.OrdinalIgnoreCase)),
            new PopupSeparator(),
            new PopupLine { Key = "new", Label = Text["ComponentSamples_PopupNew"], Icon = "general/search" },
            new PopupFooter { Text = Text["ComponentSamples_PopupFooter"] }
        ];
    }

    /// <summary>
    /// Shows a context menu where "copy" carries its own child lines as a submenu, followed by a
    /// separator and a final action.
    /// </summary>
    private IReadOnlyList<PopupCell> MenuItems => [
        new PopupLine { Key = "edit", Label = Text["ComponentSamples_Edit"] },
        new PopupLine
        {
            Key = "copy",
            Label = Text["ComponentSamples_Copy"],
            Icon = "general/copy",
            Children =
            [
                new PopupLine { Key = "copy-name", Label = Text["ComponentSamples_CopyName"] },
                new PopupLine { Key = "copy-servers", Label = Text["ComponentSamples_CopyServers"] }
            ]
        },
        new PopupSeparator(),
        new PopupLine { Key = "remove", Label = Text["ComponentSamples_Remove"] }
    ];

    /// <summary>
    /// The folder keys "topics" and "groups" match the initial contents of _treeOpen, which is what
    /// makes those folders start expanded. The folder hints are literal counts kept in step by
    /// hand: the topics folder holds the two sample topics plus __consumer_offsets.
    /// </summary>
    private IReadOnlyList<TreeItem> TheTree => [
        new TreeItem
        {
            // Tree keys are what _treeOpen stores and matches, so renaming a key here also changes
            // whether the node starts open.
            Key = "topics",
            Text = Text["ComponentSamples_Topics"],
            Icon = "nodes/folder",
            Hint = "3",
            Children =
            [
                .. TheTopics.Select(topic => new TreeItem { Key = topic, Text = topic, Icon = "toolwindow/messages", Hint = Text["ComponentSamples_Partitions", 3] }),
                new TreeItem { Key = "__consumer_offsets", Text = "__consumer_offsets", Icon = "toolwindow/messages", Hint = Text["ComponentSamples_Partitions", 50], SeparatorBefore = true }
            ]
        },
        new TreeItem
        {
            Key = "groups",
            Text = Text["ComponentSamples_Groups"],
            Icon = "nodes/folder",
            Hint = "2",
            Children =
            [
                new TreeItem { Key = "group:billing", Text = "billing", Icon = "general/groups", Hint = GroupStates.Worded(States, ConsumerGroupStateView.Stable) },
                new TreeItem { Key = "group:shipping", Text = "shipping", Icon = "general/groups", Hint = GroupStates.Worded(States, ConsumerGroupStateView.Empty) }
            ]
        },
        new TreeItem
        {
            Key = "brokers",
            Text = Text["ComponentSamples_Brokers"],
            Icon = "nodes/folder",
            Hint = "1",
            Children = [new TreeItem { Key = "broker-1", Text = TheBroker, Icon = "server", Hint = Text["ComponentSamples_Controller"] }]
        }
    ];

    /// <summary>
    /// Shows folders whose only child is a placeholder line, with hints of "0" to match.
    /// </summary>
    private IReadOnlyList<TreeItem> EmptyTree => [
        new TreeItem
        {
            Key = "topics",
            Text = Text["ComponentSamples_Topics"],
            Icon = "nodes/folder",
            Hint = "0",
            Children = [new TreeItem { Key = "none", Text = Text["ComponentSamples_NoTopics"], Placeholder = true }]
        },
        new TreeItem
        {
            Key = "groups",
            Text = Text["ComponentSamples_Groups"],
            Icon = "nodes/folder",
            Hint = "0",
            Children = [new TreeItem { Key = "groups-none", Text = Text["ComponentSamples_NoGroups"], Placeholder = true }]
        }
    ];

    /// <summary>
    /// Built from _tabs on every read, so a tab removed by CloseSampleTab disappears on the next
    /// render.
    /// </summary>
    private IReadOnlyList<EditorTabItem> SampleTabs =>
        [.. _tabs.Select(topic => new EditorTabItem { Key = topic, Text = topic, Icon = "toolwindow/messages" })];

    /// <summary>
    /// Each tab's Controls value is the id of the panel it switches, built from Id, for example Id
    /// + "-partitions".
    /// </summary>
    private IReadOnlyList<HeaderTabItem> SampleSections =>
    [
        new HeaderTabItem { Key = "messages", Text = Text["ComponentSamples_MessagesView"], Controls = Id + "-messages" },
        new HeaderTabItem { Key = "partitions", Text = Text["ComponentSamples_PartitionsView"], Controls = Id + "-partitions" },
        new HeaderTabItem { Key = "configuration", Text = Text["ComponentSamples_ConfigurationView"], Controls = Id + "-configuration" }
    ];

    /// <summary>
    /// The "all" key matches the initial value of _partition, so the first option starts selected.
    /// </summary>
    private IReadOnlyList<ToolbarDropdownOption> SamplePartitions =>
    [
        new ToolbarDropdownOption { Key = "all", Text = Text["ComponentSamples_AllPartitions"] },
        new ToolbarDropdownOption { Key = "0", Text = "0" },
        new ToolbarDropdownOption { Key = "1", Text = "1" },
        new ToolbarDropdownOption { Key = "2", Text = "2" }
    ];

    /// <summary>
    /// The keys double as the values stored in _start; "Latest" is the initial selection.
    /// </summary>
    private IReadOnlyList<ToolbarDropdownOption> SampleStarts =>
    [
        new ToolbarDropdownOption { Key = "Latest", Text = Text["ComponentSamples_Latest"] },
        new ToolbarDropdownOption { Key = "Earliest", Text = Text["ComponentSamples_Earliest"] },
        new ToolbarDropdownOption { Key = "Offset", Text = Text["ComponentSamples_Offset"] },
        new ToolbarDropdownOption { Key = "Timestamp", Text = Text["ComponentSamples_Timestamp"] }
    ];

    /// <summary>
    /// Marks only the line whose key equals _start, so with _start "Latest" just the first line is
    /// checked.
    /// </summary>
    private IReadOnlyList<PopupCell> SampleStartLines =>
        [.. SampleStarts.Select(option => new PopupLine { Key = option.Key, Label = option.Text, Checked = option.Key == _start })];

    /// <summary>
    /// The timestamp is a fixed base plus offset seconds, so offset 149 lands 2 minutes 29 seconds
    /// after the base. The shown size is copied from the value body only; the key and headers do
    /// not add to it.
    /// </summary>
    private static MessageDetail Detail(long offset, BodyView key, BodyView value) =>
        new()
        {
            Partition = 0,
            Offset = offset,
            Timestamp = new DateTimeOffset(2024, 1, 31, 14, 0, 0, TimeSpan.Zero).AddSeconds(offset),
            TimestampKind = MessageTimestampKind.Created,
            Key = key,
            Headers =
            [
                new HeaderView { Name = "trace", Value = Body(BodyViewKind.Text, "4bf92f3577b34da6", "16 B") },
                new HeaderView { Name = "content-type", Value = Body(BodyViewKind.Text, "application/json", "16 B") }
            ],
            Value = value,
            Size = 0,
            SizeShown = value.SizeShown
        };

    /// <summary>
    /// Every sample body reports a raw size of 0 and is never cut; only the shown size text varies.
    /// </summary>
    private static BodyView Body(BodyViewKind kind, string text, string size) =>
        new() { Kind = kind, Text = text, Size = 0, SizeShown = size, Cut = false };

    /// <summary>
    /// An empty key string becomes a Null payload and any other key becomes Text. For example,
    /// Sample(0, 147, "", ...) yields a Null key. The value kind is taken as given, and the
    /// timestamp follows the same base-plus-offset rule as Detail.
    /// </summary>
    private static MessageRow Sample(int partition, long offset, string key, string value, PayloadViewKind kind, string size) =>
        new()
        {
            Partition = partition,
            Offset = offset,
            Timestamp = new DateTimeOffset(2024, 1, 31, 14, 0, 0, TimeSpan.Zero).AddSeconds(offset),
            TimestampKind = MessageTimestampKind.Created,
            Key = key.Length == 0 ? new PayloadView { Kind = PayloadViewKind.Null, Summary = string.Empty } : new PayloadView { Kind = PayloadViewKind.Text, Summary = key },
            Value = new PayloadView { Kind = kind, Summary = value },
            Size = 0,
            SizeShown = size
        };

    /// <summary>
    /// The flags are derived rather than passed in. For partition 1, replicas [2, 3, 1] and in-sync
    /// [2, 3] make it under-replicated, leader 2 equals replicas[0] so it counts as preferred, and
    /// Messages is 1480 - 120 = 1360. A null leader is leaderless and never preferred.
    /// </summary>
    private static PartitionView SamplePartition(int number, int? leader, int[] replicas, int[] inSync, long start, long end) =>
        new()
        {
            Number = number,
            Leader = leader,
            Replicas = replicas,
            InSync = inSync,
            StartOffset = start,
            EndOffset = end,
            Messages = end - start,
            IsUnderReplicated = inSync.Length < replicas.Length,
            IsLeaderless = leader is null,
            IsLeaderPreferred = leader is { } preferred && replicas.Length > 0 && replicas[0] == preferred
        };

    /// <summary>
    /// Takes the index before removal so that a closed selected tab hands the selection to its left
    /// neighbour. With tabs [audit, orders], closing selected "orders" at index 1 selects _tabs[0],
    /// "audit". Closing "audit" at index 0 uses Math.Max(-1, 0) and selects "orders". When the last
    /// tab closes, the selection becomes null.
    /// </summary>
    private void CloseSampleTab(string key)
    {
        var index = _tabs.IndexOf(key);
        _tabs.Remove(key);

        if (_tabSelected == key)
            _tabSelected = _tabs.Count == 0 ? null : _tabs[Math.Max(index - 1, 0)];
    }

    /// <summary>
    /// Assigns a fresh empty set rather than clearing the old one, since the field is typed
    /// read-only.
    /// </summary>
    private void CollapseTree() => _treeOpen = new HashSet<string>(StringComparer.Ordinal);

    private void Press() => _pressed++;

    /// <summary>
    /// Localizes each key as the link label and wires every link to Press.
    /// </summary>
    private IReadOnlyList<NotificationLink> LinksOf(params string[] keys) =>
        [.. keys.Select(key => new NotificationLink { Label = Text[key], OnClick = EventCallback.Factory.Create(this, Press) })];

    /// <summary>
    /// Only the connection entry opens a popup; it toggles its own key through ToggleStatus, while
    /// the other entries just count a press.
    /// </summary>
    private IReadOnlyList<StatusBarEntry> StatusLevels =>
    [
        new StatusBarEntry
        {
            Key = Id + "-status-connection",
            Text = TheOpen.Name,
            Popup = true,
            OnClick = EventCallback.Factory.Create(this, () => ToggleStatus(Id + "-status-connection"))
        },
        new StatusBarEntry { Key = Id + "-status-topics", Text = Text["ComponentSamples_StatusTopics"], OnClick = EventCallback.Factory.Create(this, Press) },
        new StatusBarEntry { Key = Id + "-status-topic", Text = TheTopics[1], OnClick = EventCallback.Factory.Create(this, Press) }
    ];

    /// <summary>
    /// Uses its own key so its popup toggles independently of the connection entry's popup.
    /// </summary>
    private StatusBarEntry StatusWidget =>
        new()
        {
            Key = Id + "-status-widget",
            Text = Text["ComponentSamples_StatusWidget"],
            Popup = true,
            OnClick = EventCallback.Factory.Create(this, () => ToggleStatus(Id + "-status-widget"))
        };

    private const int TheMenuWidth = 293;

    // The room the splitter sample keeps beside its tool window.
    private const int SampleRoomBeside = 160;

    private const string TheServers = "localhost:9092";

    private const string TheInvalidTopic = "a b";

    private const string TheBroker = "1 · localhost:9092";

    private const string TheFirstValue = "{\n  \n}";

    private const string SampleJson = "{\n  \"id\": \"o-149\",\n  \"total\": 12.5,\n  \"paid\": true,\n  \"coupon\": null,\n  \"items\": [\n    { \"sku\": \"a-1\", \"quantity\": 2 }\n  ]\n}";

    /// <summary>
    /// Ignores which line was chosen and only counts the choice.
    /// </summary>
    private void Choose(PopupLine line) => _pressed++;

    /// <summary>
    /// Refits the limits to the measured area, keeping SampleRoomBeside free. With an area of 500
    /// the maximum becomes 340; with an area of 100 it would be -60, so the explorer minimum is
    /// used instead. The with expression copies the default limits and changes only Maximum.
    /// </summary>
    private void FitResizable(int area)
    {
        var floor = ToolWindowSizing.ClusterExplorerUnmeasured(ExplorerSide.Left).Minimum;
        _resizableLimits = ToolWindowSizing.ClusterExplorerUnmeasured(ExplorerSide.Left) with { Maximum = Math.Max(floor, area - SampleRoomBeside) };
    }

    /// <summary>
    /// The "days" key matches the initial value of _retentionUnit.
    /// </summary>
    private IReadOnlyList<DropdownOption> RetentionUnits =>
        [
            new DropdownOption { Key = "hours", Text = Text["ComponentSamples_UnitHours"] },
            new DropdownOption { Key = "days", Text = Text["ComponentSamples_UnitDays"] },
            new DropdownOption { Key = "unlimited", Text = Text["ComponentSamples_UnitUnlimited"] }
        ];

    /// <summary>
    /// Fits the incoming bounds to the area before storing them, so the stored sample never lies
    /// outside it.
    /// </summary>
    private void PlaceFloatingSample(FloatingBoundsView bounds) =>
        _floatingSample = ToolWindowSizing.FloatingWithin(bounds, _floatingArea.Width, _floatingArea.Height);

    /// <summary>
    /// Choosing the open key again closes it, and choosing a different key switches the popup over
    /// to that one.
    /// </summary>
    private void ToggleStatus(string key) => _statusSelected = _statusSelected == key ? null : key;

    private static readonly string[] TheProtocols = ["PLAINTEXT", "SSL", "SASL_PLAINTEXT", "SASL_SSL"];

    private static readonly string[] TheMechanisms = ["PLAIN", "SCRAM-SHA-256", "SCRAM-SHA-512"];

    private static readonly string[] TheCleanups = ["delete", "compact", "compact,delete"];

    private static readonly string[] TheDialogStates = ["empty", "invalid", "sasl"];

    private static readonly string[] TheProduceStates = ["empty", "invalid", "refused"];

    /// <summary>
    /// Its length must not exceed TheShortcuts, which PopupCells indexes by each connection's
    /// position.
    /// </summary>
    private static readonly ComponentSample[] TheConnections =
    [
        new ComponentSample { Name = "local", Path = "localhost:9092 · PLAINTEXT", Initials = "LO", Color = ProjectColor.Grass },
        new ComponentSample { Name = "prod-events", Path = "broker1:9092, broker2:9092 · SASL_SSL", Initials = "PE", Color = ProjectColor.Violet }
    ];

    private static readonly ConnectionEntry[] TheEntries =
    [
        new ConnectionEntry
        {
            Id = Guid.Parse("4b1e7a52-0c3f-4d2a-9a1e-3f0d5a6c7b81"),
            Name = "local",
            Servers = "localhost:9092",
            Initials = "LO",
            Color = ProjectColor.Grass,
            Favorite = true
        },
        new ConnectionEntry
        {
            Id = Guid.Parse("9d2c1f60-5e7a-4b3c-8d4e-1a2b3c4d5e6f"),
            Name = "prod-events",
            Servers = "broker1:9092, broker2:9092",
            Initials = "PE",
            Color = ProjectColor.Violet
        },
        new ConnectionEntry
        {
            Id = Guid.Parse("c3a4b5d6-7e8f-4a1b-9c2d-3e4f5a6b7c8d"),
            Name = "prod-metrics",
            Servers = "metrics1:9092",
            Initials = "PM",
            Color = ProjectColor.Ocean,
            Folder = "Production"
        }
    ];

    /// <summary>
    /// Static initializers run in textual order, so this must stay below TheEntries; moved above
    /// it, TheEntries would still be null and the type initializer would throw.
    /// </summary>
    private static readonly ConnectionEntry TheOpen = TheEntries[1];

    /// <summary>
    /// Lists the ids of connections treated as open, here only prod-events.
    /// </summary>
    private static readonly Guid[] TheOpenIds = [TheOpen.Id];

    /// <summary>
    /// Projects every entry into a tab, so there is one connection tab per sample entry.
    /// </summary>
    private static readonly ConnectionTabItem[] SampleConnectionTabs =
        [.. TheEntries.Select(entry => new ConnectionTabItem { Id = entry.Id, Name = entry.Name, Initials = entry.Initials, Color = entry.Color })];

    private static readonly string[] TheShortcuts = ["⌘1", "⌘2"];

    private static readonly string[] TheToolWindowStates = ["tree", "empty", "reading", "refused"];

    /// <summary>
    /// Read by the instance initializers of _tabSelected and _tabs, and indexed at 1 by
    /// StatusLevels, so it needs at least two topics.
    /// </summary>
    private static readonly string[] TheTopics = ["audit", "orders"];

    private static readonly string[] TheTableStates = ["rows", "reading", "empty", "refused", "denied"];

    /// <summary>
    /// Ordered by descending offset and covering a text value, a value with an embedded marker, a
    /// null key with a binary value, and an empty value.
    /// </summary>
    private static readonly MessageRow[] SampleMessages =
    [
        Sample(2, 149, "k-149", "{\"i\":149}", PayloadViewKind.Text, "14 B"),
        Sample(1, 148, "k-148", "{\"i\":148,\"note\":\"a⏎b\"}", PayloadViewKind.Text, "26 B"),
        Sample(0, 147, string.Empty, "0x00ff10", PayloadViewKind.Binary, "3 B"),
        Sample(0, 146, string.Empty, string.Empty, PayloadViewKind.Empty, "0 B")
    ];

    /// <summary>
    /// Covers three cases: a healthy partition, an under-replicated one with a non-preferred
    /// leader, and a leaderless one with nothing in sync.
    /// </summary>
    private static readonly PartitionView[] SamplePartitionStates =
    [
        SamplePartition(0, 1, [1, 2, 3], [1, 2, 3], 0, 1500),
        SamplePartition(1, 2, [2, 3, 1], [2, 3], 120, 1480),
        SamplePartition(2, null, [3, 1, 2], [], 0, 1510)
    ];

    /// <summary>
    /// The hidden entry carries a null value, and the four entries show the topic, default and
    /// broker origins.
    /// </summary>
    private static readonly ConfigEntryView[] SampleEntries =
    [
        new ConfigEntryView { Name = "retention.ms", Value = "3600000", IsHidden = false, Origin = ConfigEntryOrigin.Topic },
        new ConfigEntryView { Name = "cleanup.policy", Value = "delete", IsHidden = false, Origin = ConfigEntryOrigin.Default },
        new ConfigEntryView { Name = "min.insync.replicas", Value = "2", IsHidden = false, Origin = ConfigEntryOrigin.Broker },
        new ConfigEntryView { Name = "ssl.key.password", Value = null, IsHidden = true, Origin = ConfigEntryOrigin.Broker }
    ];

    /// <summary>
    /// Lag is written by hand as end offset minus committed offset: 1150 - 100 = 1050. A partition
    /// with no committed offset has a null lag. TotalLag is the sum of the non-null lags, 0 + 1050.
    /// </summary>
    private static readonly ConsumerGroupDetailView SampleGroup = new()
    {
        Id = "billing",
        State = ConsumerGroupStateView.Stable,
        Coordinator = 1,
        Members =
        [
            new GroupMemberView
            {
                MemberId = "billing-app-1-4f2c",
                ClientId = "billing-app",
                Host = "/10.0.0.7",
                Partitions =
                [
                    new GroupPartitionView { Topic = "orders", Partition = 0 },
                    new GroupPartitionView { Topic = "orders", Partition = 1 }
                ]
            }
        ],
        Partitions =
        [
            new PartitionLagView { Topic = "audit", Partition = 0, Committed = 5, EndOffset = 5, Lag = 0, ClientId = null, Host = null },
            new PartitionLagView { Topic = "orders", Partition = 0, Committed = 100, EndOffset = 1150, Lag = 1050, ClientId = "billing-app", Host = "/10.0.0.7" },
            new PartitionLagView { Topic = "orders", Partition = 1, Committed = null, EndOffset = 150, Lag = null, ClientId = "billing-app", Host = "/10.0.0.7" }
        ],
        TotalLag = 1050
    };

    /// <summary>
    /// Shows a group with no members that still has a committed offset, so lag is 150 - 140 = 10,
    /// which equals TotalLag.
    /// </summary>
    private static readonly ConsumerGroupDetailView SampleEmptyGroup = new()
    {
        Id = "shipping",
        State = ConsumerGroupStateView.Empty,
        Coordinator = 1,
        Members = [],
        Partitions =
        [
            new PartitionLagView { Topic = "orders", Partition = 0, Committed = 140, EndOffset = 150, Lag = 10, ClientId = null, Host = null }
        ],
        TotalLag = 10
    };

    /// <summary>
    /// Each pair crosses kinds so both panes vary: a JSON value with a text key, a text value with
    /// a JSON key, and a binary value with a null key.
    /// </summary>
    private static readonly (string Name, MessageDetail Detail)[] SampleDetails =
    [
        ("json", Detail(149, Body(BodyViewKind.Text, "k-149", "5 B"), Body(BodyViewKind.Json, SampleJson, "96 B"))),
        ("text", Detail(150, Body(BodyViewKind.Json, "{\n  \"id\": 150\n}", "10 B"), Body(BodyViewKind.Text, "pedido recebido\nàs 14:00", "25 B"))),
        ("binary", Detail(151, Body(BodyViewKind.Null, string.Empty, "0 B"), Body(BodyViewKind.Binary, "00000000  00 ff 10 4b 61 66 69 71                          ...Garvotec", "8 B")))
    ];
}
