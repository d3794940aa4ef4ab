/*
 * Renders a strip of connection tabs that reports selection and closing through event callbacks
 * instead of changing the tab list itself. Keys pressed on the list move the selection with
 * wrap-around, close the selected tab, or open a per-tab menu whose lines depend on the tab's
 * position. After the first render it imports a script module and registers this instance under a
 * unique id, so script can call PressShortcutAsync; DisposeAsync drops that registration. A
 * pending-focus flag set before selecting or closing makes the next render ask the script to focus
 * the selected tab.
 */
using BriroTor.Ui.Components.Overlays;
using BriroTor.Ui.Primitives.Feedback;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;

namespace BriroTor.Ui.Components.Shell;

/// <summary>Lists open connection tabs.</summary>
public sealed partial class ConnectionTabs : ComponentBase, IAsyncDisposable
{
    private const string TheScript = "./_content/BriroTor.Ui/Components/Shell/ConnectionTabs.razor.js";

    private const string CloseLine = "close";
    private const string CloseOthersLine = "close-others";
    private const string CloseRightLine = "close-right";

    /// <summary>
    /// The Guid suffix gives each instance its own id, so two strips on one page get distinct
    /// element ids and separate script registrations.
    /// </summary>
    private readonly string _id = $"connection-tabs-{Guid.NewGuid():N}";

    private ElementReference _list;
    private IJSObjectReference? _script;
    private DotNetObjectReference<ConnectionTabs>? _self;
    /// <summary>
    /// Set just before a select or close callback and consumed by the next OnAfterRenderAsync, once
    /// the parent has re-rendered with the new selection.
    /// </summary>
    private bool _focusSelected;

    /// <summary>Tab whose menu is open, with where it opens.</summary>
    private (Guid Id, PopupOrigin Origin)? _menu;

    [Parameter, EditorRequired] public required IReadOnlyList<ConnectionTabItem> Tabs { get; set; }

    [Parameter] public Guid? Selected { get; set; }

    [Parameter, EditorRequired] public required string Label { get; set; }

    [Parameter] public EventCallback<Guid> OnSelect { get; set; }

    [Parameter] public EventCallback<Guid> OnClose { get; set; }

    [Parameter] public EventCallback<Guid> OnCloseOthers { get; set; }

    [Parameter] public EventCallback<Guid> OnCloseToTheRight { get; set; }

    [Inject] private IJSRuntime Script { get; set; } = null!;

    [Inject] private IStringLocalizer<ConnectionTabs> Text { get; set; } = null!;

    public async ValueTask DisposeAsync()
    {
        if (_script is not null)
        {
            try
            {
                // Release goes first because the module can no longer be called once its reference
                // is disposed.
                await _script.InvokeVoidAsync("release", _id);
                await _script.DisposeAsync();
            }
            catch (JSDisconnectedException)
            {
                // The page went away; the script is gone with it.
            }
        }

        // Disposed last, after the script has been told to release its registration.
        _self?.Dispose();
    }

    [JSInvokable]
    public Task PressShortcutAsync(int step)
    {
        int index = IndexOfSelected();
        // With nothing selected or only one tab, there is nowhere to page to.
        if (index < 0 || Tabs.Count < 2)
        {
            return Task.CompletedTask;
        }

        int count = Tabs.Count;
        // Adding count before the second modulo keeps the result non-negative for negative steps,
        // since C# % keeps the dividend's sign; with 4 tabs, index 0 and step -1 give (-1 % 4 + 4)
        // % 4 = 3, so paging wraps both ways.
        int target = ((index + step) % count + count) % count;
        return OnSelect.InvokeAsync(Tabs[target].Id);
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            _script = await Script.InvokeAsync<IJSObjectReference>("import", TheScript);
            if (_script is not null)
            {
                _self = DotNetObjectReference.Create(this);
                await _script.InvokeVoidAsync("listen", _id, _self);
            }
        }

        // Checked on every render, not only the first, so focus requests from later key presses
        // are honoured.
        if (_focusSelected && _script is not null)
        {
            // Cleared before the call so one request yields only one focus call.
            _focusSelected = false;
            await _script.InvokeVoidAsync("focusSelected", _list);
        }
    }

    private string TabId(int index) => $"{_id}-{index}";

    /// <summary>
    /// A null Selected matches no tab and gives -1, which callers treat as no selection.
    /// </summary>
    private int IndexOfSelected() => Tabs.ToList().FindIndex(tab => tab.Id == Selected);

    private IReadOnlyList<PopupCell> MenuOf(Guid id)
    {
        // An id missing from Tabs gives -1, which also hides the close-right line.
        int position = Tabs.ToList().FindIndex(tab => tab.Id == id);

        var lines = new List<PopupCell>
        {
            new PopupLine { Key = CloseLine, Label = Text["ConnectionTabs_Close"]! },
        };

        // Close others is only offered when at least one other tab exists.
        if (Tabs.Count > 1)
        {
            lines.Add(new PopupLine { Key = CloseOthersLine, Label = Text["ConnectionTabs_CloseOthers"]! });
        }

        // Close-right needs a tab after this one; with 3 tabs, position 2 fails 2 < 2.
        if (position >= 0 && position < Tabs.Count - 1)
        {
            lines.Add(new PopupLine { Key = CloseRightLine, Label = Text["ConnectionTabs_CloseToTheRight"]! });
        }

        return lines;
    }

    private void OpenMenu(Guid id, PopupOrigin origin) => _menu = (id, origin);

    private void CloseMenu() => _menu = null;

    private Task ChooseAsync(Guid id, PopupLine line)
    {
        // The menu is hidden before the chosen action runs, whatever the line.
        _menu = null;

        return line.Key switch
        {
            CloseLine => CloseAsync(id),
            CloseOthersLine => OnCloseOthers.InvokeAsync(id),
            CloseRightLine => OnCloseToTheRight.InvokeAsync(id),
            _ => Task.CompletedTask,
        };
    }

    private Task CloseAsync(Guid id)
    {
        // Closing changes which tab is selected, so focus is moved after the parent re-renders.
        _focusSelected = true;
        return OnClose.InvokeAsync(id);
    }

    private Task PressAsync(KeyboardEventArgs pressed)
    {
        int index = IndexOfSelected();
        if (index < 0)
        {
            return Task.CompletedTask;
        }

        // The ContextMenu key or Shift+F10 opens the menu anchored beside the selected tab's
        // element id.
        if (pressed?.Key is "ContextMenu" || (pressed?.Key is "F10" && pressed.ShiftKey))
        {
            OpenMenu(Tabs[index].Id, PopupOrigin.Beside(TabId(index)));
            return Task.CompletedTask;
        }

        if (pressed?.Key is "Delete" or "Backspace")
        {
            return CloseAsync(Tabs[index].Id);
        }

        // Key combinations with modifiers are left alone and do not move the selection.
        if (pressed!.AltKey || pressed.CtrlKey || pressed.MetaKey)
        {
            return Task.CompletedTask;
        }

        int count = Tabs.Count;
        // Arrows wrap around: ArrowLeft at index 0 with 3 tabs gives (0 - 1 + 3) % 3 = 2, and
        // ArrowRight on the last tab gives 0.
        int target = pressed.Key switch
        {
            "ArrowRight" => (index + 1) % count,
            "ArrowLeft" => (index - 1 + count) % count,
            "Home" => 0,
            "End" => count - 1,
            _ => index,
        };

        // Unhandled keys, or Home on the first tab, raise no callback and request no focus.
        if (target == index)
        {
            return Task.CompletedTask;
        }

        _focusSelected = true;
        return OnSelect.InvokeAsync(Tabs[target].Id);
    }
}
