using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace BriroTor.Ui.Components.Shell;

/// <summary>
/// The divider between two areas the chrome lets the reader resize - one axis, one side resizes.
///
/// <para>
/// The splitter states the resized area's size for the screen through <c>aria-valuenow</c>. The
/// pointer drag is the imported module's work: it reports each move back, and the size is
/// clamped into the splitter's range before <see cref="OnResize"/> hears of it. The optional
/// <see cref="OnAreaResize"/> hand-back relays a width the module measures, for a host that keeps
/// a second clamp of its own.
/// </para>
///
/// <para>
/// A vertical splitter stands between columns and moves sideways with the left and right arrows;
/// a horizontal one (<see cref="SplitterOrientation.Horizontal"/>) stands between rows and moves
/// with the up and down arrows. Either resizes the area on its <see cref="Side"/>.
/// </para>
///
/// <para>
/// The splitter takes the focus in the tab order. An arrow away from the resized side grows the
/// area a step; an arrow toward it shrinks it; Home and End take the splitter's minimum and
/// maximum, Enter the default. A double-click restores the <see cref="Default"/>.
/// </para>
/// </summary>
public sealed partial class Splitter : ComponentBase, IAsyncDisposable
{
    /// <summary>The module the splitter's behaviour is imported from.</summary>
    public const string Script = "./_content/BriroTor.Ui/Components/Shell/Splitter.razor.js";

    /// <summary>One arrow's move, in px.</summary>
    public const int Step = 8;

    /// <summary>One arrow's move with shift held, in px.</summary>
    public const int LongStep = 32;

    /// <summary>The rendered element the pointer drag reads its geometry from.</summary>
    private ElementReference _element;

    /// <summary>The imported behaviour - absent until the first render, disposed with the element.</summary>
    private IJSObjectReference? _module;

    /// <summary>The handle the module calls back through - one stable surface for the whole life.</summary>
    private DotNetObjectReference<Splitter>? _self;

    /// <summary>The configuration the module was last handed - reconcile sends changes only.</summary>
    private SplitterOptions? _handed;

    /// <summary>The axis between the areas.</summary>
    [Parameter]
    public SplitterOrientation Orientation { get; set; }

    /// <summary>The side whose area resizes.</summary>
    [Parameter]
    public SplitterSide Side { get; set; }

    /// <summary>Hides the splitter.</summary>
    [Parameter]
    public bool Hidden { get; set; }

    /// <summary>The resized area's current size - the state the consumer resizes by, in px.</summary>
    [Parameter, EditorRequired]
    public required int Size { get; set; }

    /// <summary>The smallest the resized area may reach - the floor a drag clamps against.</summary>
    [Parameter, EditorRequired]
    public required int Minimum { get; set; }

    /// <summary>The largest the resized area may reach - the ceiling. Below the minimum, the floor wins: the area never shrinks past it.</summary>
    [Parameter, EditorRequired]
    public required int Maximum { get; set; }

    /// <summary>The size Enter and a double-click restore, in px.</summary>
    [Parameter, EditorRequired]
    public required int Default { get; set; }

    /// <summary>The <c>element ID</c> of the area the splitter resizes - also the <c>aria-controls</c> relationship.</summary>
    [Parameter, EditorRequired]
    public required string Controls { get; set; }

    /// <summary>The CSS custom property carrying the size.</summary>
    [Parameter, EditorRequired]
    public required string Variable { get; set; }

    /// <summary>The accessible name of the splitter.</summary>
    [Parameter, EditorRequired]
    public required string Label { get; set; }

    /// <summary>The area's new size, in px, clamped into the splitter's range.</summary>
    [Parameter]
    public EventCallback<int> OnResize { get; set; }

    /// <summary>A width, in px, the module measures - relayed as it comes.</summary>
    [Parameter]
    public EventCallback<int> OnAreaResize { get; set; }

    /// <summary>The runtime the behaviour module is imported through.</summary>
    [Inject]
    private IJSRuntime Scripts { get; set; } = null!;

    /// <summary><see langword="true"/> when the splitter stands between rows and moves up and down.</summary>
    private bool IsHorizontal => Orientation == SplitterOrientation.Horizontal;

    /// <summary><c>aria-orientation</c> - the axis of the splitter, horizontal or vertical.</summary>
    private string AriaOrientation => IsHorizontal ? "horizontal" : "vertical";

    /// <summary>The class the splitter's orientation styles read.</summary>
    private string OrientationClass => IsHorizontal ? "splitter-horizontal" : "splitter-vertical";

    /// <summary>The configuration the module is handed - everything the script reads but the geometry it takes from the pointer.</summary>
    private SplitterOptions Options => new()
    {
        Orientation = AriaOrientation,
        Side = Side == SplitterSide.After ? "after" : "before",
        Controls = Controls,
        Variable = Variable,
        Size = Size,
        Minimum = Minimum,
        Maximum = Maximum,
    };

    /// <summary>
    /// The module dragged the area to <paramref name="size"/>, and the size is bounded here, so a
    /// host's layout never takes a value outside the splitter's own range; a maximum below the
    /// minimum yields to the minimum.
    /// </summary>
    /// <param name="size">The area's new size, in px.</param>
    /// <returns>A task that relays the clamped size to <see cref="OnResize"/>.</returns>
    [JSInvokable("Dragged")]
    public Task DraggedAsync(int size)
    {
        // The drag is clamped here as well as by the script, so the host's layout never sees a
        // value outside the range. With minimum 200, maximum 600 and a drag to 640, the host gets
        // 600.
        return OnResize.InvokeAsync(Math.Clamp(size, Minimum, Math.Max(Minimum, Maximum)));
    }

    /// <summary>The module's measurement - a width, in px. Optional: a host that keeps no second clamp takes it as a no-op.</summary>
    /// <param name="width">The measured width, in px.</param>
    /// <returns>A task that relays the reading to <see cref="OnAreaResize"/>.</returns>
    [JSInvokable("AreaMeasured")]
    public Task AreaMeasuredAsync(int width)
    {
        return OnAreaResize.InvokeAsync(width);
    }

    /// <summary>Detaches the behaviour and gives the runtime back the module that served it.</summary>
    public async ValueTask DisposeAsync()
    {
        // detach and the module's disposal share one guard: a page that is gone throws on the
        // first call, and neither is left to do.
        try
        {
            if (_module is not null)
            {
                await _module.InvokeVoidAsync("detach", _element);
                await _module.DisposeAsync();
            }
        }
        catch (JSDisconnectedException)
        {
            /* the script is gone with the page; nothing of it is left to release */
        }
        finally
        {
            // The handle is released even when the script side fails, so the module can no longer
            // call into a disposed component.
            _self?.Dispose();
        }
    }

    /// <inheritdoc />
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // The options are built once per render, so the same value is handed to the module and
        // kept for the next comparison.
        SplitterOptions options = Options;

        if (firstRender)
        {
            // The handle is created before the import so the module has it in hand when attach
            // runs.
            _self = DotNetObjectReference.Create(this);
            _module = await Scripts.InvokeAsync<IJSObjectReference>("import", Script);
            _handed = options;
            await _module.InvokeVoidAsync("attach", _element, _self, options);
        }
        else if (_module is not null && options != _handed)
        {
            _handed = options;
            await _module.InvokeVoidAsync("update", _element, options);
        }
    }

    /// <summary>
    /// Resizes the area through the keyboard - the arrows of the splitter's axis step it, Home and
    /// End take the minimum and maximum, and Enter the default.
    /// </summary>
    /// <param name="args">The key pressed - shift held steps a longer move.</param>
    /// <returns>A task that reports the new size to <see cref="OnResize"/>.</returns>
    private Task PressAsync(KeyboardEventArgs args)
    {
        // The sign flips for the after side: there the right or down arrow moves toward the area
        // and shrinks it. With shift held the move is 32 px instead of 8.
        int step = (args.ShiftKey ? LongStep : Step) * (Side == SplitterSide.After ? -1 : 1);
        // A maximum below the minimum yields to the minimum, so Math.Clamp never sees a ceiling
        // below its floor and throws. With minimum 200 and maximum 150 the ceiling is 200.
        int top = Math.Max(Minimum, Maximum);
        int? wanted = (args.Key, IsHorizontal) switch
        {
            ("ArrowRight", false) or ("ArrowDown", true) => Size + step,
            ("ArrowLeft", false) or ("ArrowUp", true) => Size - step,
            ("Home", _) => Minimum,
            ("End", _) => top,
            ("Enter", _) => Default,
            _ => null,
        };

        if (wanted is not { } size)
        {
            return Task.CompletedTask;
        }

        // Stepping past either end lands on it. With size 196, minimum 200 and a step of -8, 188
        // clamps to 200.
        size = Math.Clamp(size, Minimum, top);

        // A move that clamps back onto the current size raises nothing, but Enter always reports,
        // so the default reaches the host even when it equals the present size.
        return size != Size || args.Key == "Enter" ? OnResize.InvokeAsync(size) : Task.CompletedTask;
    }

    /// <summary>Restores <see cref="Default"/> on a double-click, clamped into the splitter's range.</summary>
    private Task ResetAsync()
    {
        // A default outside the range is clamped like any other value, so a double-click cannot
        // push the area past either end.
        return OnResize.InvokeAsync(Math.Clamp(Default, Minimum, Math.Max(Minimum, Maximum)));
    }
}
