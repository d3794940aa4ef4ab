using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace BriroTor.Ui.Primitives.Actions;

/// <summary>
/// The one-pixel divider between toolbar groups of buttons.
/// </summary>
/// <remarks>
/// Only the owner decides where it falls. A toolbar, so arrows move within its buttons; the
/// separator takes no focus.
/// </remarks>
public class ToolbarSeparator : ComponentBase
{
    /// <summary>
    /// Static markup; the vertical separator role makes it read as a group boundary without taking
    /// focus.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<span class=\"toolbar-separator\" role=\"separator\" aria-orientation=\"vertical\"></span>");
    }
}
