namespace BriroTor.Ui.Components.Shell;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

/// <summary>
/// One dockable tab in the host's tab strip — a button that selects, a label, and the close
/// control nested inside it.
///
/// The close control holds two glyphs, a resting one and a hovered one, each in its own box.
/// </summary>
public sealed partial class Tab : ComponentBase
{
    /// <summary>
    /// The value of <c>MouseEventArgs.Button</c> for the middle mouse button, the only button
    /// that closes; the right button opens the context menu instead.
    /// </summary>
    private const long MiddleButton = 1;

    /// <summary>The tab's own <c>id</c>, so another element can name it.</summary>
    [Parameter]
    public string? Id { get; set; }

    /// <summary>The tab's visible label — the document's own name.</summary>
    [Parameter, EditorRequired]
    public required string Text { get; set; }

    /// <summary>Rendered ahead of the label, inside the label's box — a document's leading icon.</summary>
    [Parameter]
    public RenderFragment? Before { get; set; }

    /// <summary>The close control's accessible name, naming which tab it closes.</summary>
    [Parameter, EditorRequired]
    public required string CloseLabel { get; set; }

    /// <summary>The tab's tooltip (<c>title</c>).</summary>
    [Parameter]
    public string? Title { get; set; }

    /// <summary>The id of the element the tab displays, when it names one (<c>aria-controls</c>).</summary>
    [Parameter]
    public string? Controls { get; set; }

    /// <summary>Whether the tab is the active one.</summary>
    [Parameter]
    public bool Selected { get; set; }

    /// <summary>Whether the tab takes the inactive treatment — applied to the selected tab only.</summary>
    [Parameter]
    public bool Inactive { get; set; }

    /// <summary>Whether the tab is drawn dimmed.</summary>
    [Parameter]
    public bool Dimmed { get; set; }

    /// <summary>Whether a middle-button release on the tab closes it.</summary>
    [Parameter]
    public bool CloseOnMiddleButton { get; set; }

    /// <summary>Selects the tab.</summary>
    [Parameter]
    public EventCallback OnSelect { get; set; }

    /// <summary>Closes the tab.</summary>
    [Parameter]
    public EventCallback OnClose { get; set; }

    /// <summary>Offers the tab a context menu at the pointer.</summary>
    [Parameter]
    public EventCallback<MouseEventArgs> OnMenu { get; set; }

    /// <summary>
    /// Closes the tab when middle-button closing is on and the released button is the middle one.
    /// </summary>
    private Task ReleaseAsync(MouseEventArgs released) =>
        CloseOnMiddleButton && released.Button == MiddleButton
            ? OnClose.InvokeAsync()
            : Task.CompletedTask;
}
