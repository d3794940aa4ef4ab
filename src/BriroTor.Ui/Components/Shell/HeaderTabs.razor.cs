using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;

namespace BriroTor.Ui.Components.Shell;

/// <summary>
/// The run of resource tabs across the top - one per open resource.
///
/// <para>
/// It is a <c>tablist</c>: a click selects a tab; a left or right arrow selects the previous or
/// next tab, wrapping round, and Home or End the first or last one.
/// </para>
///
/// <para>
/// A tab names the panel it controls. The roving <c>tabindex</c> makes the selected tab the one
/// stop in the tab order.
/// </para>
///
/// <para>
/// A keyboard selection moves the focus as well, and Blazor moves none of it. So the component
/// remembers a selection it made itself - not a tab the parent brought in - and after the next
/// render hands the selected tab its focus, through the Ui's own script, the tab list in hand.
/// </para>
/// </summary>
public sealed partial class HeaderTabs : ComponentBase, IAsyncDisposable
{
    /// <summary>The Ui's own script, imported once.</summary>
    private const string TheScript = "./_content/BriroTor.Ui/Components/Shell/HeaderTabs.razor.js";

    /// <summary>The tab list whose rendered children the focus work reads.</summary>
    private ElementReference _list;

    /// <summary>The imported script; <see langword="null"/> until the first focus work arrives. Disposed with the component.</summary>
    private IJSObjectReference? _focus;

    /// <summary>Set when a keyboard selection wants the focus on the selected tab - cleared the render the request is acted on.</summary>
    private bool _focusSelected;

    /// <summary>The resources to show, in the order they were opened.</summary>
    [Parameter, EditorRequired]
    public required IReadOnlyList<HeaderTabItem> Tabs { get; set; }

    /// <summary>The key of the resource whose panel is showing.</summary>
    [Parameter, EditorRequired]
    public required string Selected { get; set; }

    /// <summary>The accessible name of the tab list.</summary>
    [Parameter, EditorRequired]
    public required string Label { get; set; }

    /// <summary>The user picked a tab, by key - the shell shows that resource.</summary>
    [Parameter]
    public EventCallback<string> OnSelect { get; set; }

    /// <summary>The localizer for the invalid-data hint read beside a tab's text.</summary>
    [Inject]
    private IStringLocalizer<HeaderTabs> Text { get; set; } = null!;

    /// <summary>The JS runtime the focus work is imported off.</summary>
    [Inject]
    private IJSRuntime Script { get; set; } = null!;

    /// <summary>Gives the runtime back the imported script.</summary>
    public async ValueTask DisposeAsync()
    {
        // Nothing was imported unless a keyboard selection happened, so there may be nothing to
        // give back.
        if (_focus is not null)
        {
            try
            {
                await _focus.DisposeAsync();
            }
            catch (JSDisconnectedException)
            {
                /* the script is gone with the page; nothing of it is left to release */
            }
        }
    }

    /// <inheritdoc />
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (!_focusSelected)
        {
            return;
        }

        // The flag drops before any awaited call, so a render while the import is pending cannot
        // send the focus twice.
        _focusSelected = false;
        // The script is imported on the first keyboard selection only; a tab list nobody arrows
        // through never loads it.
        _focus ??= await Script.InvokeAsync<IJSObjectReference>("import", TheScript);

        await _focus.InvokeVoidAsync("focusSelected", _list);
    }

    /// <summary>
    /// Selects the next or previous tab on a right or left arrow, wrapping round, and the first or
    /// last one on Home or End; any other key is left alone.
    /// </summary>
    /// <param name="pressed">The key pressed on the tab list.</param>
    /// <returns>A task that selects the tab the key moved to.</returns>
    private Task PressAsync(KeyboardEventArgs pressed)
    {
        // A selected key absent from the list yields -1 and leaves every key alone, so no tab is
        // guessed at.
        int at = Tabs.ToList().FindIndex(tab => tab.Key == Selected);
        int count = Tabs.Count;
        if (at < 0 || count == 0)
        {
            return Task.CompletedTask;
        }

        // With four tabs and the third selected, ArrowRight gives (2 + 1) % 4 = 3 and ArrowLeft (2
        // - 1 + 4) % 4 = 1. Adding count keeps the first tab's left step at the last tab, not at
        // -1.
        int move = pressed.Key switch
        {
            "ArrowRight" => (at + 1) % count,
            "ArrowLeft" => (at - 1 + count) % count,
            "Home" => 0,
            "End" => count - 1,
            _ => at,
        };

        // An unhandled key, Home on the first tab, End on the last and any arrow with one tab all
        // land here, so no selection is raised and no focus is asked for.
        if (move == at)
        {
            return Task.CompletedTask;
        }

        // The flag goes up before the parent hears of the selection, so the render the parent's
        // change causes is the one that moves the focus.
        _focusSelected = true;
        return OnSelect.InvokeAsync(Tabs[move].Key);
    }
}
