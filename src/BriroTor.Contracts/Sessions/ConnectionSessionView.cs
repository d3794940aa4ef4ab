/*
 * Immutable snapshot of a connection's session: whether the tool window is open, its tabs, an
 * optional second tab group, focus and split orientation.
 */
using System.Collections.Generic;

namespace BriroTor.Contracts.Sessions;

public sealed record ConnectionSessionView
{
    public required bool ToolWindowOpen { get; init; }
    public required IReadOnlyList<SessionTabView> Tabs { get; init; }
    public int? Selected { get; init; }
    public TabGroupView? Second { get; init; }
    public int FocusedGroup { get; init; }
    public SplitOrientation Orientation { get; init; }
}
