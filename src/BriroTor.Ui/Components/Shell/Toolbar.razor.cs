using BriroTor.Ui.Primitives.Navigation;
using Microsoft.AspNetCore.Components;

namespace BriroTor.Ui.Components.Shell;

/// <summary>
/// One tool strip — a labelled <c>role="toolbar"</c> region; which tools a strip holds, and
/// their separators, are authored in the consuming markup.
/// </summary>
public sealed partial class Toolbar : ComponentBase
{
    /// <summary>The toolbar's accessible name — what it is ("Open tabs", "Status bar").</summary>
    [Parameter, EditorRequired]
    public required string Label { get; set; }

    /// <summary>
    /// The strip's tools and separators, rendered as they are inside the toolbar region; when null,
    /// the region renders empty.
    /// </summary>
    [Parameter]
    public RenderFragment? ChildContent { get; set; }
}
