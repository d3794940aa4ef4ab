using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using BriroTor.Contracts.Groups;
using BriroTor.Ui.Components.Feedback;
using BriroTor.Ui.Components.Shell;
using BriroTor.Ui.Primitives.Actions;
using BriroTor.Ui.Primitives.Feedback;
using BriroTor.Ui.Primitives.Tables;

namespace BriroTor.Ui.Components.Groups;

/// <summary>
/// One consumer group's detail — its state, coordinator, members and lag.
/// A component in the established family, the same parts as the broker report
/// and the topic page: a toolbar with Refresh, and Delete for a group the broker
/// will delete; the banner for a refused or timed-out read, with Refresh the
/// recovery for a failed one; the summary; and the group's lag, bound to
/// <see cref="LagTable"/>. The table's <see cref="OnResizeColumn"/> is forwarded
/// to the page, which holds the widths and hands them back through
/// <see cref="Widths"/>.
///
/// Over the summary the view carries the class <c>group-view-stale</c> while
/// <c>Loading</c> is true, and the table is told the same: the page keeps the
/// last read's detail rather than blanking on a refresh.
///
/// The page lays the group view over the resident pair rather than navigating to
/// it — a group is not a resident, it is a detail of the open cluster. So the
/// view is always present and <c>Hidden</c> says whether it shows.
/// </summary>
public sealed partial class ConsumerGroupView : ComponentBase
{
    /// <summary>
    /// Names the consumer group this view shows — in the banners and in the
    /// table's label.
    /// </summary>
    [Parameter, EditorRequired] public required string Group { get; set; }

    /// <summary>
    /// The group's detail; null before the first read lands. Held stale across a
    /// refresh.
    /// </summary>
    [Parameter] public ConsumerGroupDetailView? Detail { get; set; }

    /// <summary>
    /// The reason the read was refused, timed out, or broke in transit
    /// — null while there is nothing to say.
    /// </summary>
    [Parameter] public ConsumerGroupRefusal? Refusal { get; set; }

    /// <summary>True while a read is in flight — the toolbar's buttons disable for it.</summary>
    [Parameter] public bool Reading { get; set; }

    /// <summary>True while the read follows one that came back — the stale window.</summary>
    [Parameter] public bool Loading { get; set; }

    /// <summary>True while the view is hidden — the page holds this view over the residents rather than navigating to it.</summary>
    [Parameter] public bool Hidden { get; set; }

    /// <summary>The user asked to read this group again — the toolbar's Refresh.</summary>
    [Parameter] public EventCallback OnRefresh { get; set; }

    /// <summary>The user asked to delete this group — the toolbar's Delete.</summary>
    [Parameter] public EventCallback OnDelete { get; set; }

    /// <summary>
    /// A column's width changed by resize, forwarded from its <see cref="LagTable"/>:
    /// the table holds no record of its own widths, so the new width
    /// travels up to the page — the same hop the broker and topic panels and the
    /// topic page make.
    /// </summary>
    [Parameter] public EventCallback<ColumnWidth> OnResizeColumn { get; set; }

    /// <summary>
    /// The column widths the table renders with, passed on to the table unchanged.
    /// </summary>
    [Parameter] public IReadOnlyDictionary<string, int>? Widths { get; set; }

    /// <summary>The view's words.</summary>
    [Inject] private IStringLocalizer<ConsumerGroupView> Text { get; set; } = null!;

    /// <summary>The group's state, in words.</summary>
    [Inject] private IStringLocalizer<GroupStates> States { get; set; } = null!;

    /// <summary>
    /// Focus to Refresh, the always-present control — for the route
    /// announcement's recovery to land on a known control rather than the view's
    /// root, which is not focusable.
    /// </summary>
    public ValueTask FocusRefreshAsync() => _refresh?.FocusAsync() ?? ValueTask.CompletedTask;

    private ToolbarButton? _refresh;

    /// <summary>
    /// Whether the group is in a state Delete accepts — the only two states the
    /// broker deletes: Dead and Empty.
    /// </summary>
    private bool Deletable => Detail?.State is ConsumerGroupStateView.Dead or ConsumerGroupStateView.Empty;

    /// <summary>
    /// Only Timeout gets a fixed message. Every other reason that reaches here, a read that broke
    /// in transit included, shows the refusal's own detail inside the Failed wording. NotFound and
    /// Denied never arrive here because the markup gives them their own banners.
    /// </summary>
    private string Why(ConsumerGroupRefusal refusal) =>
        refusal.Reason == ConsumerGroupRefusalReason.TimedOut ? Text["GroupView_TimedOut"] : Text["GroupView_Failed", refusal.Detail];
}
