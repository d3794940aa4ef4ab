using System.Globalization;
using Jalronor.Sdk.Application.Dispatching;
using BriroTor.Application.Clusters;
using BriroTor.Application.Topics;
using BriroTor.Contracts.Clusters;
using BriroTor.Contracts.Topics;
using BriroTor.Ui.Components.Connections;
using BriroTor.Ui.Components.Feedback;
using BriroTor.Ui.Components.Overlays;
using BriroTor.Ui.Components.Shell;
using BriroTor.Ui.Primitives.Actions;
using BriroTor.Ui.Primitives.Feedback;
using BriroTor.Ui.Primitives.Icons;
using BriroTor.Ui.Primitives.Inputs;
using BriroTor.Ui.Primitives.Tables;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;

namespace BriroTor.Ui.Screens.Cluster;

/// <summary>Moves a topic's partitions between brokers. Plans as the user types, marks failing
/// partitions inline, and reassigns them.</summary>
public sealed class ReassignDialog : ComponentBase
{
    /// <summary>The stylesheet scope of this dialog's elements.</summary>
    private const string Scope = "b-t9wvd8ecff";

    /// <summary>The broker IDs the user typed, per partition.</summary>
    private readonly Dictionary<int, string> _written = [];

    /// <summary>Why each partition failed, by partition number, as the broker gave it.</summary>
    private readonly Dictionary<int, TopicRefusal> _refused = [];

    /// <summary>Each partition's Broker inputs, to focus the failing one.</summary>
    private readonly Dictionary<int, TextField> _fields = [];

    /// <summary>The cluster's brokers, to spread a partition over. Null until they arrive.</summary>
    private IReadOnlyList<BrokerView>? _brokers;

    /// <summary>What the broker plans, shown as the user types.</summary>
    private ReassignmentPlanAnswer? _plan;

    /// <summary>Whether a reassignment is being performed.</summary>
    private bool _reassigning;

    /// <summary>Why the topic itself was refused, if it was.</summary>
    private TopicRefusal? _aboutNone;

    /// <summary>Why the cluster, or its metadata, could not be read.</summary>
    private ClusterRefusal? _clusterRefusal;

    /// <summary>The partition whose input to focus after rendering, if any.</summary>
    private int? _focus;

    /// <summary>The connection the topic lives on.</summary>
    [Parameter, EditorRequired]
    public required Guid ConnectionId { get; set; }

    /// <summary>The topic whose partitions move.</summary>
    [Parameter, EditorRequired]
    public required string Topic { get; set; }

    /// <summary>Every partition, and the brokers each one's replicas sit on now.</summary>
    [Parameter, EditorRequired]
    public required IReadOnlyList<PartitionView> Partitions { get; set; }

    /// <summary>Raised once every partition has moved, with the replicas each one now sits on.</summary>
    [Parameter]
    public EventCallback<IReadOnlyDictionary<int, IReadOnlyList<int>>> OnReassigned { get; set; }

    /// <summary>Raised by Cancel.</summary>
    [Parameter]
    public EventCallback OnCancel { get; set; }

    [Inject]
    private IDispatcher Dispatcher { get; set; } = default!;

    [Inject]
    private IStringLocalizer<ReassignDialog> Text { get; set; } = default!;

    [Inject]
    private IStringLocalizer<RefusalMessage> Refusals { get; set; } = default!;

    /// <summary>Why this dialog could not reassign the topic in words, if it could not.</summary>
    private string? Refusal => _clusterRefusal is { } cluster ? RefusalMessage.Worded(Refusals, cluster)
        : _aboutNone?.Reason == TopicRefusalReason.Gone ? Text["ReassignDialog_Gone", Topic]
        : _aboutNone is { } about ? Text["ReassignDialog_Refused", about.Detail]
        : null;

    /// <inheritdoc />
    protected override async Task OnInitializedAsync()
    {
        // Seeded here rather than on the field, since Partitions is bound only by now.
        foreach (var partition in Partitions)
        {
            // Every partition gets an entry here, so the later `_written[number]` lookups in
            // rendering, `ErrorOf` and `Drafts` never miss. The inputs start out holding today's
            // placement.
            _written[partition.Number] = Brokers(partition.Replicas);
        }

        var described = await Dispatcher.QueryAsync(new DescribeCluster(ConnectionId));
        if (described.Cluster is { } cluster)
        {
            _brokers = cluster.Brokers;
            // The first plan covers the current placement unchanged, so the size hint and any
            // broker complaints show before the user types anything.
            await PlanAsync(spread: false);
        }
        else
        {
            // With no cluster, `_brokers` stays null. That keeps Spread and Reassign disabled and
            // makes `PlanAsync` and `ReassignAsync` return early.
            _clusterRefusal = described.Refusal;
        }
    }

    /// <inheritdoc />
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Focus the failing partition once it renders, then forget: a keystroke re-renders
        // with the same focus target, and selecting again would steal the cursor.
        if (_focus is { } focus && _fields.GetValueOrDefault(focus) is { } field)
        {
            // Cleared before awaiting focus, so a render that happens during the await does not
            // focus the same field a second time.
            _focus = null;
            await field.FocusAsync();
        }
    }

    /// <inheritdoc />
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The sequence numbers are fixed per source position and run on into the fragments, with
        // 87 and 99 continuing after them. They must stay unique and unchanged, or diffing
        // mismatches the tree.
        builder.OpenComponent<Dialog>(0);
        builder.AddComponentParameter(1, "Title", Text["ReassignDialog_Title", Topic].Value);
        builder.AddComponentParameter(2, "Width", 600);
        builder.AddComponentParameter(3, "OnSubmit", EventCallback.Factory.Create(this, ReassignAsync));
        builder.AddComponentParameter(4, "OnCancel", EventCallback.Factory.Create(this, OnCancel));
        builder.AddComponentParameter(5, "OnHeld", EventCallback.Factory.Create(this, FocusFirstAsync));
        builder.AddAttribute(6, "ChildContent", (RenderFragment)RenderBody);
        builder.AddAttribute(87, "FooterStart", (RenderFragment)RenderFooterStart);
        builder.AddAttribute(99, "Buttons", (RenderFragment)RenderButtons);
        builder.CloseComponent();
    }

    /// <summary>The toolbar, the table of partitions, and what the plan would move.</summary>
    private void RenderBody(RenderTreeBuilder builder)
    {
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "reassign-dialog-body");
        builder.AddAttribute(9, Scope);
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "reassign-dialog-table");
        builder.AddAttribute(12, Scope);
        builder.OpenComponent<Toolbar>(13);
        builder.AddComponentParameter(14, "Label", Text["ReassignDialog_Toolbar"].Value);
        builder.AddAttribute(15, "ChildContent", (RenderFragment)(toolbar =>
        {
            toolbar.OpenComponent<ToolbarButton>(16);
            toolbar.AddComponentParameter(17, "Label", Text["ReassignDialog_Spread"].Value);
            toolbar.AddComponentParameter(18, "Icon", "general/layout");
            toolbar.AddComponentParameter(19, "Disabled", _brokers is null || _reassigning);
            toolbar.AddComponentParameter(20, "OnClick", EventCallback.Factory.Create(this, SpreadAsync));
            toolbar.CloseComponent();
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(21, "\n                ");
        builder.OpenElement(22, "div");
        builder.AddAttribute(23, "class", "reassign-dialog-rows");
        builder.AddAttribute(24, "role", "grid");
        builder.AddAttribute(25, "aria-label", Text["ReassignDialog_Table", Topic].Value);
        // The header row counts as a row, hence the plus one.
        builder.AddAttribute(26, "aria-rowcount", Partitions.Count + 1);
        builder.AddAttribute(27, Scope);
        builder.OpenComponent<TableRow>(28);
        builder.AddComponentParameter(29, "Header", true);
        builder.AddAttribute(30, "ChildContent", (RenderFragment)RenderHeader);
        builder.CloseComponent();
        foreach (var partition in Partitions)
        {
            var number = partition.Number;
            var error = ErrorOf(number);
            builder.OpenComponent<TableRow>(46);
            builder.AddComponentParameter(47, "Class", "reassign-dialog-row");
            builder.AddAttribute(48, "ChildContent", (RenderFragment)(row => RenderRow(row, partition, number, error)));
            // Keying by partition number keeps each row's component, and the TextField captured in
            // it, tied to the same partition across re-renders.
            builder.SetKey(number);
            builder.CloseComponent();
        }

        builder.CloseElement();
        builder.CloseElement();
        if (_plan is { } plan)
        {
            builder.OpenComponent<Hint>(79);
            builder.AddAttribute(80, "ChildContent", (RenderFragment)(hint => hint.AddContent(81,
                plan.MoveSizeShown is { } size
                    ? Text["ReassignDialog_ToMove", size].Value
                    : Text["ReassignDialog_ToMoveUnknown"].Value)));
            builder.CloseComponent();
            if (plan.ChangesFactor)
            {
                builder.OpenComponent<Banner>(82);
                builder.AddComponentParameter(83, "Kind", BannerKind.Warning);
                builder.AddComponentParameter(84, "Inline", true);
                builder.AddAttribute(85, "ChildContent", (RenderFragment)(banner =>
                    banner.AddContent(86, Text["ReassignDialog_FactorChanges"].Value)));
                builder.CloseComponent();
            }
        }

        builder.CloseElement();
    }

    /// <summary>The column headers of the partition table.</summary>
    private void RenderHeader(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TableCell>(31);
        builder.AddComponentParameter(32, "Class", "reassign-dialog-number");
        builder.AddComponentParameter(33, "role", "columnheader");
        builder.AddAttribute(34, "ChildContent", (RenderFragment)(cell =>
            cell.AddContent(35, Text["ReassignDialog_Partition"].Value)));
        builder.CloseComponent();
        builder.AddMarkupContent(36, "\n                        ");
        builder.OpenComponent<TableCell>(37);
        builder.AddComponentParameter(38, "role", "columnheader");
        builder.AddAttribute(39, "ChildContent", (RenderFragment)(cell =>
            cell.AddContent(40, Text["ReassignDialog_Current"].Value)));
        builder.CloseComponent();
        builder.AddMarkupContent(41, "\n                        ");
        builder.OpenComponent<TableCell>(42);
        builder.AddComponentParameter(43, "role", "columnheader");
        builder.AddAttribute(44, "ChildContent", (RenderFragment)(cell =>
            cell.AddContent(45, Text["ReassignDialog_New"].Value)));
        builder.CloseComponent();
    }

    /// <summary>One partition's row: its number, where it sits now, and the Broker input.</summary>
    private void RenderRow(RenderTreeBuilder builder, PartitionView partition, int number, string? error)
    {
        builder.OpenComponent<TableCell>(49);
        builder.AddComponentParameter(50, "Class", "reassign-dialog-number");
        builder.AddComponentParameter(51, "role", "gridcell");
        builder.AddAttribute(52, "ChildContent", (RenderFragment)(cell =>
            cell.AddContent(53, number.ToString(CultureInfo.CurrentCulture))));
        builder.CloseComponent();
        builder.AddMarkupContent(54, "\n                            ");
        builder.OpenComponent<TableCell>(55);
        builder.AddComponentParameter(56, "role", "gridcell");
        builder.AddComponentParameter(57, "title", Brokers(partition.Replicas));
        builder.AddAttribute(58, "ChildContent", (RenderFragment)(cell =>
            cell.AddContent(59, Brokers(partition.Replicas))));
        builder.CloseComponent();
        builder.AddMarkupContent(60, "\n                            ");
        builder.OpenComponent<TableCell>(61);
        builder.AddComponentParameter(62, "Class", "reassign-dialog-field");
        builder.AddComponentParameter(63, "role", "gridcell");
        builder.AddAttribute(64, "ChildContent", (RenderFragment)(cell =>
        {
            cell.OpenComponent<TextField>(65);
            cell.AddComponentParameter(66, "Value", _written[number]);
            cell.AddComponentParameter(67, "ValueChanged",
                EventCallback.Factory.Create<string>(this, value => TypeAsync(number, value)));
            cell.AddComponentParameter(68, "Monospace", true);
            cell.AddComponentParameter(69, "Disabled", _reassigning);
            cell.AddComponentParameter(70, "Invalid", error is not null);
            cell.AddComponentParameter(71, "Error", error);
            cell.AddComponentParameter(72, "aria-label",
                Text["ReassignDialog_NewOf", number.ToString(CultureInfo.CurrentCulture)]);
            // The capture runs again on each render, so `_fields` always holds the live input for
            // each partition number.
            cell.AddComponentReferenceCapture(73, field => _fields[number] = (TextField)field);
            cell.CloseComponent();
            if (error is not null)
            {
                cell.OpenElement(74, "span");
                cell.AddAttribute(75, "class", "reassign-dialog-field-error");
                // Hidden from screen readers because the same text already reaches the TextField
                // through its Error parameter.
                cell.AddAttribute(76, "aria-hidden", "true");
                cell.AddAttribute(77, Scope);
                cell.AddContent(78, error);
                cell.CloseElement();
            }
        }));
        builder.CloseComponent();
    }

    /// <summary>A loader while busy, or why the dialog could not reassign.</summary>
    private void RenderFooterStart(RenderTreeBuilder builder)
    {
        // The loader shows while brokers are still being fetched, but not once the fetch has been
        // refused. Then the refusal below shows instead.
        if (_reassigning || _brokers is null && Refusal is null)
        {
            builder.OpenComponent<Loader>(88);
            builder.CloseComponent();
            return;
        }

        if (Refusal is { } refusal)
        {
            builder.OpenElement(89, "span");
            builder.AddAttribute(90, "class", "reassign-dialog-error");
            builder.AddAttribute(91, "role", "alert");
            builder.AddAttribute(92, Scope);
            builder.OpenComponent<Icon>(93);
            builder.AddComponentParameter(94, "Name", "status/error");
            builder.CloseComponent();
            builder.AddMarkupContent(95, "\n                ");
            builder.OpenComponent<Hint>(96);
            builder.AddAttribute(97, "ChildContent", (RenderFragment)(hint => hint.AddContent(98, refusal)));
            builder.CloseComponent();
            builder.CloseElement();
        }
    }

    /// <summary>Cancel, and Reassign.</summary>
    private void RenderButtons(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Button>(100);
        builder.AddComponentParameter(101, "OnClick", EventCallback.Factory.Create(this, OnCancel));
        builder.AddAttribute(102, "ChildContent", (RenderFragment)(button =>
            button.AddContent(103, Text["ReassignDialog_Cancel"].Value)));
        builder.CloseComponent();
        builder.AddMarkupContent(104, "\n        ");
        builder.OpenComponent<Button>(105);
        builder.AddComponentParameter(106, "Variant", ButtonVariant.Primary);
        builder.AddComponentParameter(107, "Submit", true);
        // Disabled until brokers arrive, since nothing can be planned or checked without them.
        builder.AddComponentParameter(108, "Disabled", _reassigning || _brokers is null);
        builder.AddAttribute(109, "ChildContent", (RenderFragment)(button =>
            button.AddContent(110, Text["ReassignDialog_Reassign"].Value)));
        builder.CloseComponent();
    }

    /// <summary>Focuses the first partition's Broker input, once the dialog opens.</summary>
    private async Task FocusFirstAsync()
    {
        // The count guard covers a topic with no partitions. The field lookup covers a dialog that
        // opens before the first row has rendered.
        if (Partitions.Count > 0 && _fields.GetValueOrDefault(Partitions[0].Number) is { } field)
        {
            await field.FocusAsync();
        }
    }

    /// <summary>The brokers of a replica set, in the order the replicas sit as.</summary>
    private static string Brokers(IReadOnlyList<int> brokers) =>
        string.Join(", ", brokers.Select(broker => broker.ToString(CultureInfo.InvariantCulture)));

    /// <summary>The broker IDs the user typed, split on commas and spaces, or null if any
    /// part is not a broker ID at all.</summary>
    private static List<int>? IdsOf(string written)
    {
        var ids = new List<int>();
        foreach (var part in written.Split(
                     [',', ' '],
                     StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
        {
            // `NumberStyles.None` accepts only plain digits, so a sign such as "-1" or "+2", or a
            // digit group, makes the whole entry unreadable. For example, "1, 2 3" gives [1, 2,
            // 3], while "1,x" gives null.
            if (!int.TryParse(part, NumberStyles.None, CultureInfo.InvariantCulture, out var id))
            {
                return null;
            }

            ids.Add(id);
        }

        // An empty or all-separator entry gives an empty list, not null. The broker then reports
        // it, as an empty replica set, rather than this parser.
        return ids;
    }

    /// <summary>The plainest words for why a partition will not move, if the dialog knows them:
    /// what is wrong with what the user typed, as the broker pointed at, not a code.</summary>
    private string? ErrorOf(int partition)
    {
        // An unreadable entry is reported ahead of any broker reason, because the plan never saw
        // it; `Drafts` leaves it out.
        if (IdsOf(_written[partition]) is null)
        {
            return Text["ReassignDialog_NotIds"];
        }

        // A refusal from the last reassignment takes precedence over the live plan's verdict for
        // the same partition. The typing and spreading handlers clear it once it is stale.
        var refused = _refused.GetValueOrDefault(partition) ?? _plan?.Partitions
            .FirstOrDefault(plan => plan.Partition == partition)?.Refused;
        // Unrecognised reasons still show the broker's detail, so no refusal ever renders as an
        // empty error.
        return refused?.Reason switch
        {
            TopicRefusalReason.ReplicaDuplicated => Text["ReassignDialog_Duplicated", refused.Detail].Value,
            TopicRefusalReason.BrokerUnknown => Text["ReassignDialog_Unknown", refused.Detail].Value,
            TopicRefusalReason.ReplicasEmpty => Text["ReassignDialog_Empty"].Value,
            null => null,
            _ => Text["ReassignDialog_Refused", refused.Detail].Value
        };
    }

    /// <summary>What every partition should sit on, as the user left it.</summary>
    private List<ReplicaDraft> Drafts() =>
        Partitions.Select(partition => (partition, Written: IdsOf(_written[partition.Number])))
            .Where(written => written.Written is not null)
            .Select(written => new ReplicaDraft
            {
                Partition = written.partition.Number,
                Current = written.partition.Replicas,
                Replicas = written.Written!,
                Size = written.partition.Size
            })
            .ToList();

    /// <summary>Records what the user typed, and plans it over again.</summary>
    private Task TypeAsync(int partition, string value)
    {
        _written[partition] = value;
        // The earlier refusal was about the old text, so it no longer applies once the user has
        // typed again.
        _refused.Remove(partition);
        return PlanAsync(spread: false);
    }

    /// <summary>Spreads every partition over the cluster, and plans that.</summary>
    private Task SpreadAsync()
    {
        // A spread rewrites every input, so every earlier per-partition refusal is dropped.
        _refused.Clear();
        return PlanAsync(spread: true);
    }

    /// <summary>Plans what the user typed, or the spread when <paramref name="spread"/>.</summary>
    private async Task PlanAsync(bool spread)
    {
        if (_brokers is null)
        {
            return;
        }

        // When spreading, each draft starts from the current replicas, whatever the user typed,
        // and the planner chooses the new brokers from there.
        var drafts = spread
            ? Partitions.Select(partition => new ReplicaDraft
            {
                Partition = partition.Number,
                Current = partition.Replicas,
                Replicas = partition.Replicas,
                Size = partition.Size
            }).ToList()
            : Drafts();
        // The plan is replaced wholesale. Errors for partitions left out of the drafts come only
        // from `ErrorOf`'s parse check.
        _plan = await Dispatcher.QueryAsync(new PlanReassignment(drafts, _brokers, spread));

        // A spread shows in the Broker inputs themselves, so the user can edit it before
        // reassigning.
        if (spread)
        {
            foreach (var plan in _plan.Partitions)
            {
                // Only partitions that appear in the answered plan are overwritten. Any others
                // keep what the user typed.
                _written[plan.Partition] = Brokers(plan.Replicas);
            }
        }
    }

    /// <summary>Reassigns what the user left, and reports back once it has.</summary>
    private async Task ReassignAsync()
    {
        // Guards against a second submit, for example Enter pressed while a send is in flight, and
        // against submitting before brokers are known.
        if (_reassigning || _brokers is null)
        {
            return;
        }

        // A partition that will not move: point at its input, and move nothing.
        if (Partitions.FirstOrDefault(partition => ErrorOf(partition.Number) is not null) is { } unwritten)
        {
            _focus = unwritten.Number;
            return;
        }

        _reassigning = true;
        // Old refusals are cleared before sending, so a success leaves no stale message in the
        // footer.
        _aboutNone = null;
        _clusterRefusal = null;
        var drafts = Drafts();
        ReassignAnswer answered;
        try
        {
            answered = await Dispatcher.SendAsync(new ReassignReplicas(ConnectionId, Topic, drafts));
        }
        finally
        {
            // Done in `finally`, so a thrown send still re-enables the inputs and buttons. The
            // exception then propagates, and the refusals below stay unset.
            _reassigning = false;
        }

        _clusterRefusal = answered.Refusal;
        _aboutNone = answered.Refused;
        // Per-partition refusals are kept until that partition is retyped or spread again, so they
        // survive replanning.
        foreach (var refusal in answered.Refusals)
        {
            _refused[refusal.Partition] = refusal.Refusal;
        }

        // Points at the first refused partition. When there are none, it sets null so that no
        // earlier target is focused.
        _focus = answered.Refusals.Count > 0 ? answered.Refusals[0].Partition : null;
        if (answered.IsDone)
        {
            // Reports the drafts that were sent, not a fresh read of the cluster, and only when
            // the answer says the reassignment is done.
            await OnReassigned.InvokeAsync(drafts.ToDictionary(draft => draft.Partition, draft => draft.Replicas));
        }
    }
}
