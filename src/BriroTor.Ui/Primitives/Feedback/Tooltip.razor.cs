using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace BriroTor.Ui.Primitives.Feedback;

/// <summary>
/// A tooltip: the icon button's rest-only reveal, shown below the anchor over its
/// children.
/// </summary>
/// <remarks>
/// 500ms at rest; keyboard focus shows without the wait, and a press shows nothing at all, so the
/// focus a click lands never flashes one; moving away leaves.
/// The pause lapses through <see cref="System.TimeProvider"/>, advancing past 500ms with
/// <c>FakeTimeProvider</c> where the wait matters, and leaving cancels it so it never lapses after.
/// The anchor wraps its children in a plain span with pointer and focus handling; the buttons
/// inside are primitives, so this stays the one place tooltip timing and focus live.
/// </remarks>
public sealed class Tooltip : ComponentBase, IDisposable
{
    // 500ms at rest, before the tooltip shows; keyboard focus shows without the wait.
    private static readonly TimeSpan TheDelay = TimeSpan.FromMilliseconds(500);
    /// <summary>
    /// Non-null only while a rest pause is pending; Stop clears it.
    /// </summary>
    private CancellationTokenSource? _resting;
    private bool _shown;
    /// <summary>
    /// Set by a pointer press so the focus that press causes is skipped once.
    /// </summary>
    private bool _pressed;

    /// <summary>The tooltip's text.</summary>
    [Parameter, EditorRequired]
    public required string Text { get; set; }

    /// <summary>Below by default (most call sites); right or left where space runs out.</summary>
    [Parameter]
    public TooltipPlacement Placement { get; set; }

    /// <summary>The anchor, the icon button the tooltip rests under.</summary>
    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    // The rest pause lapses on this clock: the seam lets a test step past the 500ms.
    [Inject] private System.TimeProvider Clock { get; set; } = null!;

    private string Place =>
        Placement == TooltipPlacement.Right ? "tooltip-right" :
        Placement == TooltipPlacement.Left ? "tooltip-left" :
        "tooltip-below";

    public void Dispose() => Stop();

    // Resting lapses into showing, so a pause shorter than 500ms never produces a tooltip; the
    // lapse is a delay on the clock, cancelled if the pause ends first.
    private async Task RestAsync()
    {
        // Cancels any earlier pause first, so re-entering never leaves two delays racing to show.
        Stop();
        _resting = new CancellationTokenSource();
        // Captured before awaiting, since a later Stop replaces and disposes the source.
        var cancel = _resting.Token;
        try
        {
            await Task.Delay(TheDelay, Clock, cancel);
        }
        catch (OperationCanceledException)
        {
            return;
        }

        // Reached only when the full delay lapsed uncancelled; the event callback then re-renders.
        _shown = true;
    }

    // Keyboard focus shows at once; the press that lands it clears that now, so a
    // click shows nothing rather than flashing the focus tooltip immediately off.
    private void Reach()
    {
        // The press flag is consumed here, so only the one focus following a press is suppressed.
        if (_pressed)
        {
            _pressed = false;
            return;
        }

        Stop();
        _shown = true;
    }

    private void Press() => _pressed = true;

    private void Blur()
    {
        // Clears a press whose focus never arrived, so it cannot swallow a later keyboard focus.
        _pressed = false;
        Leave();
    }

    private void Depart()
    {
        _pressed = false;
        Leave();
    }

    private void Leave()
    {
        Stop();
        _shown = false;
    }

    private void Stop()
    {
        // Cancel before Dispose, so the pending delay ends through its token rather than on a
        // disposed source.
        _resting?.Cancel();
        _resting?.Dispose();
        _resting = null;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "span");
        builder.AddAttribute(1, "class", "tooltip-anchor");
        builder.AddAttribute(2, "onmouseenter", EventCallback.Factory.Create<MouseEventArgs>(this, RestAsync));
        builder.AddAttribute(3, "onmouseleave", EventCallback.Factory.Create<MouseEventArgs>(this, Depart));
        builder.AddAttribute(4, "onpointerdown", EventCallback.Factory.Create<PointerEventArgs>(this, Press));
        builder.AddAttribute(5, "onfocusin", EventCallback.Factory.Create<FocusEventArgs>(this, Reach));
        builder.AddAttribute(6, "onfocusout", EventCallback.Factory.Create<FocusEventArgs>(this, Blur));
        // Children render before the tooltip span, keeping the anchor first in reading order.
        builder.AddContent(7, ChildContent);
        if (_shown)
        {
            builder.OpenElement(8, "span");
            builder.AddAttribute(9, "class", "tooltip " + Place);
            builder.AddAttribute(10, "role", "tooltip");
            builder.AddContent(11, Text);
            builder.CloseElement();
        }
        builder.CloseElement();
    }
}
