/*
 * Shows the notes for one update version as paragraphs, with a Close button and a primary button
 * that carries the supplied NotificationAction's label, disabled state and click handler. Choosing
 * the action first raises OnClose and then runs the action's own handler, so the dialog and the
 * banner share a single action.
 */
using BriroTor.Ui.Components.Feedback;
using BriroTor.Ui.Components.Overlays;
using BriroTor.Ui.Primitives.Actions;
using BriroTor.Ui.Primitives.Feedback;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;

namespace BriroTor.Ui.Components.Settings;

/// <summary>
/// The notes for an update, with the two ways to act on it.
///
/// <para>
/// The banner's <see cref="NotificationAction"/> is reused as its action so the
/// two cannot drift apart.</para>
/// </summary>
public sealed class ReleaseNotesDialog : ComponentBase
{
    private const int TheWidth = 480;

    [Parameter, EditorRequired]
    public required string Version { get; set; }

    [Parameter, EditorRequired]
    public required string Notes { get; set; }

    [Parameter, EditorRequired]
    public required NotificationAction Action { get; set; }

    [Parameter]
    public EventCallback OnClose { get; set; }

    [Inject]
    private IStringLocalizer<ReleaseNotesDialog> Text { get; set; } = null!;

    /// <summary>
    /// Splits on '\n' and trims a trailing '\r', so both LF and CRLF text work, then drops blank
    /// lines; "Fixes\r\n\r\nFaster" yields "Fixes" and "Faster". This is re-evaluated on every
    /// render.
    /// </summary>
    private IEnumerable<string> Lines =>
        Notes.Split('\n').Select(line => line.TrimEnd('\r')).Where(line => !string.IsNullOrWhiteSpace(line));

    /// <summary>
    /// OnClose is awaited before the action's handler starts, so the handler runs only after the
    /// dialog has been asked to close.
    /// </summary>
    private async Task ActAsync()
    {
        await OnClose.InvokeAsync();
        await Action.OnClick.InvokeAsync();
    }

    private Task CloseAsync() => OnClose.InvokeAsync();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Dialog>(0);
        // The localized title takes Version as its format argument.
        builder.AddComponentParameter(1, "Title", Text["ReleaseNotesDialog_Title", Version].Value);
        builder.AddComponentParameter(2, "Width", TheWidth);
        // Cancelling the dialog and pressing Close both go through the same CloseAsync.
        builder.AddComponentParameter(3, "OnCancel", EventCallback.Factory.Create(this, CloseAsync));
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(0, "div");
            content.AddAttribute(1, "class", "release-notes");
            foreach (var line in Lines)
            {
                content.OpenElement(2, "p");
                content.AddContent(3, line);
                content.CloseElement();
            }
            content.CloseElement();
        }));
        builder.AddAttribute(5, "Buttons", (RenderFragment)(buttons =>
        {
            buttons.OpenComponent<Button>(0);
            buttons.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create(this, CloseAsync));
            buttons.AddAttribute(2, "ChildContent", (RenderFragment)(label => label.AddContent(0, Text["ReleaseNotesDialog_Close"].Value)));
            buttons.CloseComponent();

            buttons.OpenComponent<Button>(3);
            buttons.AddComponentParameter(4, "Variant", ButtonVariant.Primary);
            // This button is disabled whenever the banner's action is, so it can't run while the
            // banner would refuse it.
            buttons.AddComponentParameter(5, "Disabled", Action.Disabled);
            buttons.AddComponentParameter(6, "OnClick", EventCallback.Factory.Create(this, ActAsync));
            buttons.AddAttribute(7, "ChildContent", (RenderFragment)(label => label.AddContent(0, Action.Label)));
            buttons.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
