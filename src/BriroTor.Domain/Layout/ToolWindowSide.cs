/*
 * Sides where a tool window can sit; an unassigned value is Left.
 */
namespace BriroTor.Domain.Layout;

public enum ToolWindowSide
{
    Left,
    Right,
    Bottom,
    Floating
}
