using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;

namespace BriroTor.Ui.Primitives.Tables;

/// <summary>
/// One header cell. Without a <see cref="Width"/> it is a plain cell;
/// with one, it is resizable and carries a grip at its edge. A resized
/// column is never kept narrower than <see cref="MinimumWidth"/>.
/// </summary>
public sealed class TableCell : ComponentBase, IAsyncDisposable
{
    /// <summary>
    /// The module's path under the library's static assets; both the first render and a double
    /// click import it from here.
    /// </summary>
    public const string Script = "./_content/BriroTor.Ui/Primitives/Tables/TableCell.razor.js";

    // The floor a column is kept at when resized, and the keyboard nudge.
    public const int MinimumWidth = 60;
    public const int WidthStep = 16;

    /// <summary>
    /// Captured at render, so it is only set once the resizable branch has rendered.
    /// </summary>
    private ElementReference _grip;

    private IJSObjectReference? _module;
    private DotNetObjectReference<TableCell>? _self;
    /// <summary>
    /// Set before the first await, so an overlapping render does not hook the grip twice.
    /// </summary>
    private bool _kept;

    [Inject]
    private IStringLocalizer<TableCell> Text { get; set; } = default!;

    [Inject]
    private IJSRuntime Scripts { get; set; } = default!;

    [Parameter]
    public string? Class { get; set; }

    /// <summary>
    /// The column's current pixel width, or <c>null</c> for a cell that
    /// does not resize. The owner keeps the value and writes back the one
    /// raised by <see cref="OnResize"/>.
    /// </summary>
    [Parameter]
    public int? Width { get; set; }

    /// <summary>
    /// The column's name, announced in the grip's label.
    /// </summary>
    [Parameter]
    public string? Column { get; set; }

    /// <summary>
    /// Raised with the new width, never below <see cref="MinimumWidth"/>,
    /// while the grip drags, on Alt with an arrow key and when a double
    /// click fits the content. The owner keeps the per-table setting.
    /// </summary>
    [Parameter]
    public EventCallback<int> OnResize { get; set; }

    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    [Parameter(CaptureUnmatchedValues = true)]
    public IReadOnlyDictionary<string, object>? AdditionalAttributes { get; set; }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // The grip is hooked up to its script once, the first time the
        // column has a width.
        if (Width is null || _kept)
        {
            return;
        }

        _kept = true;
        // Created once and reused; disposal releases it even when the script call fails.
        _self ??= DotNetObjectReference.Create(this);
        _module ??= await Scripts.InvokeAsync<IJSObjectReference>("import", Script);

        // The script gets the floor too, so a drag it reports never goes below the width the
        // server would clamp to.
        await _module.InvokeVoidAsync("keep", _grip, _self, MinimumWidth);
    }

    /// <summary>Called from the script while the grip drags.</summary>
    [JSInvokable("Dragged")]
    public Task DraggedAsync(int width) => ResizeAsync(width);

    /// <summary>
    /// Disposal must not throw once the circuit is gone, so a lost connection is swallowed and the
    /// reference still released.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        try
        {
            if (_module is not null)
            {
                // Lets go of the grip before the module goes.
                await _module.InvokeVoidAsync("release", _grip);
                await _module.DisposeAsync();
            }
        }
        catch (JSDisconnectedException) { }
        finally
        {
            _self?.Dispose();
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (Width is { } width)
        {
            // Resizable cell: a text span and a grip span. Sequence numbers differ from the plain
            // branch so the diff never mixes the two shapes.
            builder.OpenElement(0, "span");
            builder.AddMultipleAttributes(1, AdditionalAttributes);
            builder.AddAttribute(2, "class", $"table-cell table-cell-resizable {Class}");

            builder.OpenElement(3, "span");
            builder.AddAttribute(4, "class", "table-cell-text");
            builder.AddContent(5, ChildContent);
            builder.CloseElement();

            builder.OpenElement(6, "span");
            builder.AddAttribute(7, "class", "table-cell-resize");
            builder.AddAttribute(8, "role", "separator");
            builder.AddAttribute(9, "tabindex", "0");
            builder.AddAttribute(10, "aria-orientation", "vertical");
            // Reports the width and floor to assistive technology; no maximum is given because
            // none is kept.
            builder.AddAttribute(11, "aria-valuenow", width);
            builder.AddAttribute(12, "aria-valuemin", MinimumWidth);
            builder.AddAttribute(13, "aria-label", (string)Text["TableCell_Resize", Column ?? string.Empty]);
            builder.AddAttribute(14, "onkeydown",
                EventCallback.Factory.Create<KeyboardEventArgs>(this, PressAsync));
            // Stopping propagation keeps Alt+arrow, double click and click on the grip from
            // reaching the row or header, so resizing does not also sort or select.
            builder.AddEventStopPropagationAttribute(15, "onkeydown", true);
            builder.AddAttribute(16, "ondblclick",
                EventCallback.Factory.Create<MouseEventArgs>(this, FitAsync));
            builder.AddEventStopPropagationAttribute(17, "ondblclick", true);
            builder.AddEventStopPropagationAttribute(18, "onclick", true);
            builder.AddElementReferenceCapture(19, value => _grip = value);
            builder.CloseElement();

            builder.CloseElement();
            return;
        }

        builder.OpenElement(20, "span");
        builder.AddMultipleAttributes(21, AdditionalAttributes);
        builder.AddAttribute(22, "class", $"table-cell {Class}");
        builder.AddContent(23, ChildContent);
        builder.CloseElement();
    }

    private Task PressAsync(KeyboardEventArgs pressed)
    {
        if (Width is not { } width || !pressed.AltKey)
        {
            return Task.CompletedTask;
        }

        // Only Alt with Left or Right moves the width, by 16 px; any other key yields no step.
        int? step = pressed.Key switch
        {
            "ArrowRight" => WidthStep,
            "ArrowLeft" => -WidthStep,
            _ => null
        };

        // A step that leaves the width where it is raises nothing.
        return step is { } by && Math.Max(width + by, MinimumWidth) != width
            ? ResizeAsync(width + by)
            : Task.CompletedTask;
    }

    private async Task FitAsync()
    {
        // A double click may come before the first render's import finished or without it, so the
        // module is imported here when still missing.
        _module ??= await Scripts.InvokeAsync<IJSObjectReference>("import", Script);

        // A fit of 0 leaves the column as it is.
        var fit = await _module.InvokeAsync<int>("fit", _grip);
        if (fit > 0)
        {
            await ResizeAsync(fit);
        }
    }

    /// <summary>
    /// Every path to the owner passes through here, so no raised width is ever below 60.
    /// </summary>
    private Task ResizeAsync(int width) => OnResize.InvokeAsync(Math.Max(width, MinimumWidth));
}
