/*
 * Hosts a tool window's content in one element whose classes and inline position switch between
 * docked and floating. On first render it imports a JavaScript module and attaches it to the
 * element, a .NET reference and fixed size limits. The methods exposed to script as Placed and
 * AreaMeasured forward new bounds and the measured area to the parent. While floating, Alt with an
 * arrow key moves the window and Alt+Shift with an arrow key resizes it, also only reported
 * through OnPlace, so the parent must pass back new Bounds. Disposal detaches the module and then
 * releases the reference.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using BriroTor.Contracts.Layout;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace BriroTor.Ui.Components.Shell;

/// <summary>
/// One tool window. Docked or floating, it is the same element; the content is rendered exactly
/// once either way.
/// </summary>
public sealed class FloatingToolWindow : ComponentBase, IAsyncDisposable
{
    public const string Script = "./_content/BriroTor.Ui/Components/Shell/FloatingToolWindow.razor.js";

    /// <summary>
    /// Pixels per keypress for both keyboard move and keyboard resize.
    /// </summary>
    public const int Step = 16;

    /// <summary>
    /// Shared by every instance and passed unchanged to the module's attach call.
    /// </summary>
    private static readonly FloatingToolWindowOptions Options = new FloatingToolWindowOptions
    {
        MinimumWidth = 180,
        MinimumHeight = 120,
        MaximumPercent = 90,
        Header = 41
    };

    /// <summary>
    /// One grip per side and corner, rendered only while floating; each carries its edge name in
    /// data-edge.
    /// </summary>
    private static readonly IReadOnlyList<string> Edges = ["n", "e", "s", "w", "ne", "se", "sw", "nw"];

    private ElementReference _element;
    private IJSObjectReference? _module;
    /// <summary>
    /// Handle given to the script so it can call Placed and AreaMeasured; it is released in the
    /// finally block even when detaching fails.
    /// </summary>
    private DotNetObjectReference<FloatingToolWindow>? _self;

    [Parameter]
    public bool Floating { get; set; }

    [Parameter]
    public FloatingBoundsView? Bounds { get; set; }

    [Parameter]
    public EventCallback<FloatingBoundsView> OnPlace { get; set; }

    [Parameter]
    public EventCallback<AreaSize> OnAreaResize { get; set; }

    [Parameter]
    [EditorRequired]
    public required RenderFragment ChildContent { get; set; }

    [Inject]
    private IJSRuntime Scripts { get; set; } = default!;

    /// <summary>
    /// A null result makes Blazor omit the style attribute, so a docked window, or a floating one
    /// without bounds, gets no inline position; invariant culture keeps the CSS numbers free of
    /// locale formatting.
    /// </summary>
    private string? BoundsStyle
    {
        get
        {
            var bounds = Floating ? Bounds : null;
            if (bounds is null)
            {
                return null;
            }

            return string.Create(CultureInfo.InvariantCulture, $"left: {bounds.X}px; top: {bounds.Y}px; width: {bounds.Width}px; height: {bounds.Height}px");
        }
    }

    [JSInvokable("Placed")]
    public Task PlacedAsync(int x, int y, int width, int height)
    {
        return OnPlace.InvokeAsync(new FloatingBoundsView { X = x, Y = y, Width = width, Height = height });
    }

    [JSInvokable("AreaMeasured")]
    public Task AreaMeasuredAsync(int width, int height)
    {
        // Zero or negative measurements are dropped instead of reported.
        if (width <= 0 || height <= 0)
        {
            return Task.CompletedTask;
        }

        return OnAreaResize.InvokeAsync(new AreaSize { Width = width, Height = height });
    }

    public async ValueTask DisposeAsync()
    {
        try
        {
            if (_module is not null)
            {
                // The module is detached from the element before the module reference itself is
                // released.
                await _module.InvokeVoidAsync("detach", _element);
                await _module.DisposeAsync();
            }
        }
        catch (JSDisconnectedException)
        {
            // The circuit is already gone; its listeners with it.
        }
        finally
        {
            _self?.Dispose();
        }
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (!firstRender)
        {
            return;
        }

        // Created only on the first render, so each instance has one reference and one attach
        // call.
        _self = DotNetObjectReference.Create(this);
        _module = await Scripts.InvokeAsync<IJSObjectReference>("import", Script);
        await _module.InvokeVoidAsync("attach", _element, _self, Options);
    }

    private Task PressAsync(KeyboardEventArgs args)
    {
        var bounds = Floating ? Bounds : null;
        // Docked windows ignore these keys, and combinations with Ctrl or Meta are left to other
        // handlers.
        if (bounds is null || !args.AltKey || args.CtrlKey || args.MetaKey)
        {
            return Task.CompletedTask;
        }

        // Alt selects the keyboard modification, without which the arrows belong to the screen reader.
        var (x, y) = args.Key switch
        {
            "ArrowRight" => (Step, 0),
            "ArrowLeft" => (-Step, 0),
            "ArrowDown" => (0, Step),
            "ArrowUp" => (0, -Step),
            _ => (0, 0)
        };
        if (x == 0 && y == 0)
        {
            return Task.CompletedTask;
        }

        // Shift resizes, Alt alone moves — the division a mouse gets for free by dragging the frame.
        var moved = args.ShiftKey
            ? bounds with { Width = bounds.Width + x, Height = bounds.Height + y }
            : bounds with { X = bounds.X + x, Y = bounds.Y + y };
        return OnPlace.InvokeAsync(moved);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "floating-tool-window " + (Floating ? "floating-tool-window-floating" : "floating-tool-window-docked"));
        builder.AddAttribute(2, "style", BoundsStyle);
        // A tabindex of -1 lets a floating window take focus from script without entering the Tab
        // order; docked windows get no tabindex.
        builder.AddAttribute(3, "tabindex", Floating ? "-1" : null);
        builder.AddAttribute(4, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, PressAsync));
        builder.AddElementReferenceCapture(5, element => _element = element);
        builder.AddContent(6, ChildContent);
        if (Floating)
        {
            foreach (var edge in Edges)
            {
                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "floating-tool-window-grip floating-tool-window-grip-" + edge);
                builder.AddAttribute(9, "data-edge", edge);
                builder.AddAttribute(10, "aria-hidden", "true");
                builder.CloseElement();
            }
        }

        builder.CloseElement();
    }
}
