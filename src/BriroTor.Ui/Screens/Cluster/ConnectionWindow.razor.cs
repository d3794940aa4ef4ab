using Jalronor.Sdk.Application.Dispatching;
using BriroTor.Application.Layout;
using BriroTor.Application.Sessions;
using BriroTor.Application.Topics;
using BriroTor.Contracts.Clusters;
using BriroTor.Contracts.Groups;
using BriroTor.Contracts.Layout;
using BriroTor.Contracts.Messages;
using BriroTor.Contracts.Sessions;
using BriroTor.Contracts.Topics;
using BriroTor.Ui.Components.Overlays;
using BriroTor.Ui.Components.Shell;
using BriroTor.Ui.Primitives.Tables;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;

namespace BriroTor.Ui.Screens.Cluster;

/// <summary>
/// The window of one open connection: the cluster explorer in its tool window, the editor groups
/// with their tabs, the stripe that shows and hides the explorer, and the status bar. It puts the
/// connection's tabs, split and layout back the way they were left, and keeps them as they change.
/// </summary>
public sealed partial class ConnectionWindow : ComponentBase, IDisposable
{
    /// <summary>How often the tabs and the layout are each written, at most; changes in between go out together.</summary>
    public static readonly TimeSpan SaveInterval = TimeSpan.FromSeconds(1);

    // What the explorer leaves the editor when docked at a side, so a drag never hides it.
    private const int EditorRoom = 240;

    // The floor each editor group keeps when the editor is split.
    private const int GroupMinimum = 160;

    private const string LeftKey = "left";
    private const string RightKey = "right";
    private const string BottomKey = "bottom";
    private const string FloatKey = "float";
    private const string HideKey = "hide";

    private readonly CancellationTokenSource _leaving = new();
    private readonly EditorGroups _groups = new();
    private readonly Dictionary<int, EditorTabs> _tabs = new();
    private readonly Dictionary<string, GroupTab> _groupTabs = new(StringComparer.Ordinal);

    // Each table's column widths, by table and then by column, as dragged in this window.
    private readonly Dictionary<string, IReadOnlyDictionary<string, int>> _columns = new(StringComparer.Ordinal);

    // The message produced last into each topic, so the produce form opens with its value again.
    private readonly Dictionary<string, Production> _produced = new(StringComparer.Ordinal);

    private SpacedSave _saving = null!;
    private SpacedSave _layoutSaving = null!;
    private ClusterExplorer? _explorer;
    private StatusBar? _statusBar;
    private ClusterView? _cluster;
    private IReadOnlyList<ExplorerLevel> _path = [];
    private bool _restored;
    private bool _explorerOpen = true;
    private bool _maximized;
    private bool _showInternal = true;
    // Where the placement menu opens: beside the explorer's options button, or at the pointer on the stripe.
    private PopupOrigin? _options;
    private bool _focusConnections;
    private bool _focusExplorer;
    private ToolWindowPlacement _placement = ToolWindowPlacement.Left;

    // The side the explorer docks back to once it stops floating.
    private ToolWindowPlacement _dockSide = ToolWindowPlacement.Left;
    private int _width = ToolWindowSizing.ExplorerWidth;
    private int _height = ToolWindowSizing.ExplorerHeight;
    private int? _area;
    private AreaSize _floatingArea = new() { Width = 1024, Height = 640 };
    private FloatingBoundsView _floating = new() { X = 48, Y = 48, Width = ToolWindowSizing.ExplorerWidth, Height = 420 };
    private double _split = 0.5;
    private int? _editorArea;
    private (string Topic, int Partitions)? _producing;
    private (string Topic, int Partitions)? _widening;

    /// <summary>The open connection the window shows.</summary>
    [Parameter, EditorRequired]
    public required ConnectionSession Session { get; set; }

    /// <summary>Whether another connection's window is the one shown.</summary>
    [Parameter]
    public bool Hidden { get; set; }

    /// <summary>The element the connections popup was opened from, if it is open.</summary>
    [Parameter]
    public string? ConnectionsFrom { get; set; }

    /// <summary>Raised with the element the connections popup should open beside.</summary>
    [Parameter]
    public EventCallback<string> OnConnections { get; set; }

    [Inject] private IDispatcher Dispatcher { get; set; } = null!;

    [Inject] private TimeProvider Clock { get; set; } = null!;

    [Inject] private Notifications Notifications { get; set; } = null!;

    [Inject] private IStringLocalizer<ConnectionWindow> Text { get; set; } = null!;

    /// <summary>Where the focus goes back to when nothing else can take it: the connections level.</summary>
    public string? FocusFallback => ConnectionsLevel;

    /// <summary>The window's element, which the connection tab controls.</summary>
    private string WindowId => "connection-window-" + Session.Connection.Id.ToString("N");

    private string ExplorerId => WindowId + "-explorer";

    private string EditorId => WindowId + "-editor";

    /// <summary>The status bar's first level: the connection, which opens the connections popup.</summary>
    private string ConnectionsLevel => WindowId + "-connections";

    private bool Floating => _placement == ToolWindowPlacement.Floating;

    private bool Bottom => _placement == ToolWindowPlacement.Bottom;

    /// <summary>The explorer's limits, its maximum kept to the area once the splitter measured it.</summary>
    private ToolWindowLimits Limits
    {
        get
        {
            var limits = ToolWindowSizing.ClusterExplorerUnmeasured((ExplorerSide)_placement);
            return _area is { } area
                ? limits with { Maximum = Math.Max(limits.Minimum, area - EditorRoom) }
                : limits;
        }
    }

    /// <summary>The explorer's size along the axis it is sized on, inside its limits.</summary>
    private int ExplorerSize
    {
        get
        {
            var limits = Limits;
            return Math.Clamp(Bottom ? _height : _width, limits.Minimum, Math.Max(limits.Minimum, limits.Maximum));
        }
    }

    /// <summary>The first editor group's size, in pixels, while the editor is split.</summary>
    private int FirstGroupSize => (int)Math.Round((_editorArea ?? 0) * _split);

    /// <summary>Where the explorer floats, kept inside the area it floats in.</summary>
    private FloatingBoundsView FloatingShown =>
        ToolWindowSizing.FloatingWithin(_floating, _floatingArea.Width, _floatingArea.Height);

    private int GroupMaximum => Math.Max(GroupMinimum, (_editorArea ?? 0) - GroupMinimum);

    private IReadOnlyList<PopupCell> Options =>
    [
        new PopupLine { Key = LeftKey, Label = Text["Window_DockLeft"], Checked = _placement == ToolWindowPlacement.Left },
        new PopupLine { Key = RightKey, Label = Text["Window_DockRight"], Checked = _placement == ToolWindowPlacement.Right },
        new PopupLine { Key = BottomKey, Label = Text["Window_DockBottom"], Checked = Bottom },
        new PopupLine { Key = FloatKey, Label = Text["Window_Float"], Checked = Floating },
        new PopupSeparator(),
        new PopupLine { Key = HideKey, Label = Text["Window_Hide"] },
    ];

    /// <summary>The connection first, then the path down to the node selected in the explorer.</summary>
    private IReadOnlyList<StatusBarEntry> Breadcrumbs =>
    [
        new StatusBarEntry
        {
            Key = ConnectionsLevel,
            Text = Session.Connection.Name,
            Popup = true,
            OnClick = EventCallback.Factory.Create(this, () => OnConnections.InvokeAsync(ConnectionsLevel)),
        },
        // Keyed by depth, not by node: a group's name may carry what an element id cannot.
        .. _path.Select((level, depth) => new StatusBarEntry
        {
            Key = $"{WindowId}-level-{depth}",
            Text = level.Text,
            OnClick = EventCallback.Factory.Create(this, () => GoToAsync(level.Node)),
        }),
    ];

    /// <summary>The brokers the cluster has, which leads to them in the explorer.</summary>
    private StatusBarEntry Widget
    {
        get
        {
            var brokers = (_cluster ?? Session.Cluster).Brokers.Count;
            return new StatusBarEntry
            {
                Key = WindowId + "-brokers",
                Text = brokers == 1 ? Text["Window_BrokersOne"] : Text["Window_BrokersMany", brokers],
                OnClick = EventCallback.Factory.Create(this, () => GoToAsync(ClusterExplorer.BrokersNode)),
            };
        }
    }

    /// <summary>Saves what is waiting now, before the window is replaced by another connection.</summary>
    public void Flush()
    {
        _saving.Flush();
        _layoutSaving.Flush();
    }

    /// <summary>Puts the focus on the connections level once the window has rendered.</summary>
    public void FocusConnectionsLevel()
    {
        _focusConnections = true;
        StateHasChanged();
    }

    /// <inheritdoc />
    public void Dispose()
    {
        // Flushed first, so the last change is saved before the window's reads are cancelled.
        _saving.Dispose();
        _layoutSaving.Dispose();
        _leaving.Cancel();
        _leaving.Dispose();
    }

    /// <inheritdoc />
    protected override async Task OnInitializedAsync()
    {
        _saving = new SpacedSave(Clock, SaveInterval, work => InvokeAsync(work), SaveAsync);
        _layoutSaving = new SpacedSave(Clock, SaveInterval, work => InvokeAsync(work), SaveLayoutAsync);
        try
        {
            await RestoreAsync();
        }
        catch (OperationCanceledException) when (_leaving.IsCancellationRequested)
        {
            // The window closed before its session was read.
        }
    }

    /// <inheritdoc />
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (_focusConnections && _statusBar is not null)
        {
            _focusConnections = false;
            await _statusBar.FocusAsync(ConnectionsLevel);
        }

        if (_focusExplorer && _explorer is not null)
        {
            _focusExplorer = false;
            await _explorer.FocusAsync();
        }
    }

    // The saved tabs come back with what the cluster now says of their topics: a topic that is gone
    // loses its tab, and one the cluster could not list keeps it without a partition count.
    private async Task RestoreAsync()
    {
        var id = Session.Connection.Id;
        Lay(await Dispatcher.QueryAsync(new GetWindowLayout(id), _leaving.Token));
        var saved = await Dispatcher.QueryAsync(new GetConnectionSession(id), _leaving.Token);
        var groups = saved.Second is { } second
            ? new[] { (saved.Tabs, saved.Selected), (second.Tabs, second.Selected) }
            : new[] { (saved.Tabs, saved.Selected) };

        IReadOnlyList<TopicView>? topics = null;
        if (groups.Any(group => group.Tabs.Any(tab => tab.Kind == SessionTabKind.Topic)))
        {
            topics = (await Dispatcher.QueryAsync(new ListTopics(id), _leaving.Token)).Topics;
        }

        var reopened = groups.Select(group =>
        {
            var tabs = group.Tabs.Select(tab => TabOf(tab, topics)).ToList();
            // The selection is kept by key, so dropping a gone topic never moves it onto another tab.
            var selected = group.Selected is { } at && at >= 0 && at < tabs.Count ? tabs[at]?.Key : null;
            return ((IReadOnlyList<OpenTab>)[.. tabs.OfType<OpenTab>()], selected);
        }).ToList();

        _groups.Reopen(reopened, saved.FocusedGroup, saved.Orientation);
        _explorerOpen = saved.ToolWindowOpen;
        _restored = true;
    }

    // The explorer's place and sizes, the editor's split, the internal topics and the columns as left.
    private void Lay(WindowLayoutView layout)
    {
        _placement = (ToolWindowPlacement)layout.ExplorerSide;
        _dockSide = (ToolWindowPlacement)layout.DockSide;
        _width = layout.ExplorerWidth;
        _height = layout.ExplorerHeight;
        _floating = layout.Floating ?? _floating;
        _split = layout.EditorSplit;
        _showInternal = layout.ShowInternalTopics;
        foreach (var (table, widths) in layout.Columns)
        {
            _columns[table] = widths;
        }
    }

    private static OpenTab? TabOf(SessionTabView tab, IReadOnlyList<TopicView>? topics)
    {
        switch (tab.Kind)
        {
            case SessionTabKind.Group when tab.Group is { } group:
                return new OpenTab { Group = group };

            case SessionTabKind.Message when tab.Topic is { } topic:
                return new OpenTab { Topic = topic, Message = (tab.Partition, tab.Offset) };

            case SessionTabKind.Topic when tab.Topic is { } topic:
                var listed = topics?.FirstOrDefault(each => each.Name == topic);
                if (topics is not null && listed is null)
                {
                    return null;
                }

                return new OpenTab
                {
                    Topic = topic,
                    Partitions = listed?.Partitions ?? 0,
                    Internal = listed?.IsInternal ?? false,
                    Section = tab.Section switch
                    {
                        SessionSection.Partitions => TopicSection.Partitions,
                        SessionSection.Configuration => TopicSection.Configuration,
                        _ => TopicSection.Messages,
                    },
                };

            default:
                return null;
        }
    }

    /// <summary>The tabs and split as they are now, in the form the session keeps.</summary>
    private ConnectionSessionView Snapshot()
    {
        var all = _groups.All;
        return new ConnectionSessionView
        {
            ToolWindowOpen = _explorerOpen,
            Tabs = ViewsOf(all[0]),
            Selected = SelectedOf(all[0]),
            Second = all.Count > 1 ? new TabGroupView { Tabs = ViewsOf(all[1]), Selected = SelectedOf(all[1]) } : null,
            FocusedGroup = _groups.Focused,
            Orientation = _groups.Orientation,
        };
    }

    private static IReadOnlyList<SessionTabView> ViewsOf(EditorGroup group) =>
    [
        .. group.Tabs.Select(tab => tab switch
        {
            { Group: { } name } => new SessionTabView { Kind = SessionTabKind.Group, Group = name },
            { Message: ({ } partition, { } offset) } => new SessionTabView
            {
                Kind = SessionTabKind.Message,
                Topic = tab.Topic,
                Partition = partition,
                Offset = offset,
            },
            _ => new SessionTabView
            {
                Kind = SessionTabKind.Topic,
                Topic = tab.Topic,
                Section = tab.Section switch
                {
                    TopicSection.Partitions => SessionSection.Partitions,
                    TopicSection.Configuration => SessionSection.Configuration,
                    _ => SessionSection.Messages,
                },
            },
        }),
    ];

    private static int? SelectedOf(EditorGroup group) =>
        group.Selected is { } key && group.IndexOf(key) is >= 0 and var at ? at : null;

    private Task SaveAsync(CancellationToken cancellationToken) =>
        Dispatcher.SendAsync(new SaveConnectionSession(Session.Connection.Id, Snapshot()), cancellationToken);

    private Task SaveLayoutAsync(CancellationToken cancellationToken) =>
        Dispatcher.SendAsync(new SaveWindowLayout(Session.Connection.Id, new WindowLayoutView
        {
            ExplorerWidth = _width,
            ExplorerHeight = _height,
            ExplorerSide = (ExplorerSide)_placement,
            DockSide = (ExplorerSide)_dockSide,
            Floating = _floating,
            EditorSplit = _split,
            ShowInternalTopics = _showInternal,
            Columns = new Dictionary<string, IReadOnlyDictionary<string, int>>(_columns, StringComparer.Ordinal),
        }), cancellationToken);

    /// <summary>Asks for the tabs and split to be saved; nothing is saved before they were put back.</summary>
    private Task KeepAsync() => _restored ? _saving.AskAsync(_leaving.Token) : Task.CompletedTask;

    /// <summary>Asks for the layout to be saved, once it was put back.</summary>
    private Task KeepLayoutAsync() => _restored ? _layoutSaving.AskAsync(_leaving.Token) : Task.CompletedTask;

    private Task GoToAsync(string node) => _explorer?.GoToAsync(node) ?? Task.CompletedTask;

    // ---- the explorer's tool window ----

    private Task ToggleExplorerAsync()
    {
        _explorerOpen = !_explorerOpen;
        _focusExplorer = _explorerOpen;
        _maximized = false;
        return KeepAsync();
    }

    private void OpenOptions() => _options = PopupOrigin.Beside(ToolWindow.OptionsIdOf(ExplorerId));

    private void CloseOptions() => _options = null;

    private async Task ChooseOptionAsync(PopupLine chosen)
    {
        _options = null;
        switch (chosen.Key)
        {
            case LeftKey:
                Dock(ToolWindowPlacement.Left);
                break;

            case RightKey:
                Dock(ToolWindowPlacement.Right);
                break;

            case BottomKey:
                Dock(ToolWindowPlacement.Bottom);
                break;

            case FloatKey:
                _placement = ToolWindowPlacement.Floating;
                _maximized = false;
                break;

            case HideKey:
                await ToggleExplorerAsync();
                return;
        }

        await KeepLayoutAsync();
    }

    private void Dock(ToolWindowPlacement side)
    {
        // A side taken anew is measured anew.
        if (side != _placement)
        {
            _area = null;
        }

        _placement = side;
        _dockSide = side;
    }

    // A double-click on the header maximises the docked explorer or docks a floating one back.
    private Task ToggleMaximizedAsync()
    {
        if (Floating)
        {
            Dock(_dockSide);
            return KeepLayoutAsync();
        }

        _maximized = !_maximized;
        return Task.CompletedTask;
    }

    // Escape gives the editor its room back and the focus to its tabs.
    private async Task EscapeAsync()
    {
        _maximized = false;
        if (_tabs.TryGetValue(_groups.Current.Id, out var tabs) && _groups.Current.Tabs.Count > 0)
        {
            await tabs.FocusSelectedAsync();
        }
    }

    private Task ResizeAsync(int size)
    {
        if (Bottom)
        {
            _height = size;
        }
        else
        {
            _width = size;
        }

        return KeepLayoutAsync();
    }

    private void Measure(int area) => _area = area;

    private Task PlaceAsync(FloatingBoundsView bounds)
    {
        _floating = bounds;
        return KeepLayoutAsync();
    }

    private void MeasureFloating(AreaSize area) => _floatingArea = area;

    private Task ShowInternalAsync(bool shown)
    {
        _showInternal = shown;
        return KeepLayoutAsync();
    }

    // ---- what the explorer asks of the editor ----

    private Task OpenTopicAsync(TopicView topic)
    {
        _groups.Open(new OpenTab { Topic = topic.Name, Partitions = topic.Partitions, Internal = topic.IsInternal });
        return KeepAsync();
    }

    private Task OpenGroupAsync(ConsumerGroupSummaryView group)
    {
        _groups.Open(new OpenTab { Group = group.Id });
        return KeepAsync();
    }

    private Task OpenMessageAsync(string topic, MessageRow row)
    {
        _groups.Open(new OpenTab { Topic = topic, Message = (row.Partition, row.Offset) });
        return KeepAsync();
    }

    private void Produce(string topic, int partitions) => _producing = (topic, partitions);

    private void Widen(string topic, int partitions) => _widening = (topic, partitions);

    private void CloseProduce() => _producing = null;

    private void CloseWiden() => _widening = null;

    /// <summary>The message is kept for the next form, and the topic's tabs show it written.</summary>
    private void Produced(Production production)
    {
        var written = production.Produced;
        _producing = null;
        _produced[written.Topic] = production;
        Change(written.Topic, tab => tab with { Written = written });
        Notifications.Succeed(Text["Window_Produced", written.Topic, written.Partition, written.Offset]);
    }

    /// <summary>The topic's tabs take the new count and read their partitions again, and so does the explorer.</summary>
    private async Task AddedAsync(int total)
    {
        if (_widening is not { } widening)
        {
            return;
        }

        _widening = null;
        Change(widening.Topic, tab => tab with { Partitions = total, Revision = tab.Revision + 1 });
        Notifications.Succeed(Text["Window_PartitionsAdded", widening.Topic, total]);
        if (_explorer is not null)
        {
            await _explorer.ReadTopicsAgainAsync();
        }
    }

    private void Purged(string topic) => Change(topic, tab => tab with { Purged = tab.Purged + 1 });

    private Task TopicDeletedAsync(string topic)
    {
        _groups.CloseWhere(tab => tab.Group is null && tab.Topic == topic);
        return KeepAsync();
    }

    // A rename that deleted its source leaves nothing for the source's tabs to show.
    private Task RenamedAsync(TopicRename renamed)
    {
        if (!renamed.SourceDeleted)
        {
            return Task.CompletedTask;
        }

        return TopicDeletedAsync(renamed.Source);
    }

    private Task GroupDeletedAsync(GroupDeletion deletion)
    {
        _groups.CloseWhere(tab => tab.Group == deletion.Group);
        return KeepAsync();
    }

    // The group changed under the question, so its tab reads it again; asked from the tab, the
    // focus goes back to its refresh once it has.
    private void GroupChanged(GroupDeletion deletion)
    {
        foreach (var (group, tab) in _groups.Tabs.Where(each => each.Tab.Group == deletion.Group).ToList())
        {
            Update(group, tab.Key, each => each with { Revision = each.Revision + 1 });
            if (deletion.AskedOutside && _groupTabs.TryGetValue(PanelOf(group, tab), out var shown))
            {
                shown.FocusRefreshOnceDescribed();
            }
        }
    }

    private void DeleteGroup(string group) => _explorer?.AskToDeleteGroup(group);

    private Task ChangeColumnAsync(ColumnWidth width)
    {
        var table = _columns.GetValueOrDefault(width.Table) ?? new Dictionary<string, int>(StringComparer.Ordinal);
        _columns[width.Table] = new Dictionary<string, int>(table, StringComparer.Ordinal) { [width.Column] = width.Width };
        return KeepLayoutAsync();
    }

    // ---- the editor groups ----

    private IReadOnlyList<EditorTabItem> ItemsOf(EditorGroup group) =>
    [
        .. group.Tabs.Select(tab => new EditorTabItem
        {
            Key = tab.Key,
            Text = tab.Name,
            Title = tab.Title,
            Icon = tab.Group is not null ? "general/groups" : tab.Message is not null ? "general/show" : "toolwindow/messages",
            Controls = PanelOf(group, tab),
        }),
    ];

    private Task SelectAsync(EditorGroup group, string key)
    {
        _groups.Select(group, key);
        return KeepAsync();
    }

    private Task CloseAsync(EditorGroup group, string key)
    {
        _groups.Close(group, key);
        return KeepAsync();
    }

    private Task CloseOthersAsync(EditorGroup group, string key)
    {
        _groups.CloseOthers(group, key);
        return KeepAsync();
    }

    private Task SplitAsync(EditorGroup group, string key, SplitOrientation orientation)
    {
        _groups.Split(group, key, orientation);
        return KeepAsync();
    }

    private Task MoveAsync(EditorGroup group, string key)
    {
        _groups.Move(group, key);
        return KeepAsync();
    }

    private void FocusGroup(EditorGroup group) => _groups.Focus(group);

    /// <summary>A tab's panel, made this window's own, as two windows may show the same topic.</summary>
    private string PanelOf(EditorGroup group, OpenTab tab) => $"{WindowId}-{group.PanelOf(tab)}";

    private Task SectionChosenAsync(EditorGroup group, string key, TopicSection section)
    {
        Update(group, key, tab => tab with { Section = section });
        return KeepAsync();
    }

    private Task ResizeGroupsAsync(int size)
    {
        _split = _editorArea is > 0 and var area ? Math.Clamp((double)size / area, 0, 1) : _split;
        return KeepLayoutAsync();
    }

    private void MeasureEditor(int area) => _editorArea = area;

    /// <summary>Every tab of the topic itself, in any group, takes the change.</summary>
    private void Change(string topic, Func<OpenTab, OpenTab> change)
    {
        foreach (var (group, tab) in _groups.Tabs.Where(each => each.Tab is { Group: null, Message: null } && each.Tab.Topic == topic).ToList())
        {
            Update(group, tab.Key, change);
        }
    }

    // The key stays the same, so the tab keeps its place, its selection and its rendered page.
    private static void Update(EditorGroup group, string key, Func<OpenTab, OpenTab> change)
    {
        var at = group.IndexOf(key);
        if (at >= 0)
        {
            group.Tabs[at] = change(group.Tabs[at]);
        }
    }
}
