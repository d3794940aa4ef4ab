using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace BriroTor.Ui.Components.Overlays;

/// <summary>
/// A modal alert: a question, a warning or an error, drawn over the page with a backdrop.
/// </summary>
public sealed partial class Alert : ComponentBase, IAsyncDisposable
{
    private const string TheScript = "./_content/BriroTor.Ui/Components/Overlays/Alert.razor.js";

    [Inject]
    private IJSRuntime Script { get; set; } = default!;

    /// <summary>
    /// Each instance gets its own id, so two alerts on one page never share title, text or
    /// focus-hold ids.
    /// </summary>
    private readonly string _id = $"alert-{Guid.NewGuid():N}";

    private string TitleId => _id + "-title";
    private string TextId => _id + "-text";
    /// <summary>
    /// Only the three defined kinds have an icon; any other value throws while rendering.
    /// </summary>
    private string IconName => Kind switch
    {
        AlertKind.Warning => "status/warningDialog",
        AlertKind.Question => "status/questionDialog",
        AlertKind.Error => "status/errorDialog",
        _ => throw new ArgumentOutOfRangeException(nameof(Kind), Kind, "The kind is not one an alert is drawn in."),
    };

    private ElementReference _panel;
    private IJSObjectReference? _focus;
    private bool _held;

    /// <summary>
    /// The urgency the alert reports: a question, a warning, or an error, each with its own icon.
    /// </summary>
    [Parameter]
    public AlertKind Kind { get; set; }

    /// <summary>
    /// Whether the rest of the window is held back while the alert is up, which is as a modal alert is drawn.
    /// </summary>
    [Parameter]
    public bool Modal { get; set; } = true;

    /// <summary>
    /// The short statement - the question, or what went wrong.
    /// </summary>
    [Parameter, EditorRequired]
    public required string Title { get; set; }

    /// <summary>
    /// The explanation: what goes wrong if nothing is done, and what will be lost.
    /// </summary>
    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    /// <summary>
    /// The button row, which is where the alert's owner decides what cancel, refusing and the default
    /// mean rather than the alert.
    /// </summary>
    [Parameter]
    public RenderFragment? Buttons { get; set; }

    /// <summary>
    /// Fires when the user presses <kbd>Escape</kbd>.
    /// </summary>
    [Parameter]
    public EventCallback OnCancel { get; set; }

    /// <inheritdoc/>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // The script is loaded once, after the first render, because the panel reference is only
        // bound then. A non-modal alert never holds focus, so it never imports the script.
        if (!firstRender || !Modal)
        {
            return;
        }

        _focus = await Script.InvokeAsync<IJSObjectReference>("import", TheScript);
        await _focus.InvokeVoidAsync("hold", _panel, _id);
        // Set only after hold succeeded, so disposal releases only what was actually held.
        _held = true;
    }

    /// <inheritdoc/>
    public async ValueTask DisposeAsync()
    {
        // Nothing was imported, as with a non-modal alert or one disposed before its first render
        // finished.
        if (_focus is null)
        {
            return;
        }

        try
        {
            // Release must run before the module is disposed, since it is called through that
            // module.
            if (_held)
            {
                await _focus.InvokeVoidAsync("release", _id);
            }

            await _focus.DisposeAsync();
        }
        catch (JSDisconnectedException)
        {
            // The page has gone, and with it the listener there was to remove.
        }
    }

    /// <summary>
    /// Only Escape cancels; every other key passes through untouched. The handler sits on the
    /// backdrop, so it only fires for modal alerts.
    /// </summary>
    private Task PressAsync(KeyboardEventArgs pressed) =>
        pressed.Key == "Escape" ? OnCancel.InvokeAsync() : Task.CompletedTask;
}
