/*
 * Renders a keyboard-navigable tab strip and reports selection, closing and menu actions to the
 * parent through event callbacks instead of changing any tab itself. Arrow, Home and End keys pick
 * another tab, Delete or Backspace closes the selected one, and the context-menu key, Shift+F10 or
 * a tab's menu event opens a popup. The popup lists only the actions whose callbacks the parent
 * supplied. After a close or a keyboard selection, a flag set during the event makes the next
 * render call a lazily imported JavaScript module that focuses the selected tab.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BriroTor.Ui.Components.Overlays;
using BriroTor.Ui.Primitives.Icons;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;

namespace BriroTor.Ui.Components.Shell;

public sealed class EditorTabs : ComponentBase, IAsyncDisposable
{
    /// <summary>
    /// Module imported by FocusSelectedAsync, whose focusSelected export receives the tab list
    /// element.
    /// </summary>
    private const string TheScript = "./_content/BriroTor.Ui/Components/Shell/EditorTabs.razor.js";
    /// <summary>
    /// Keys of the context-menu lines; ChooseAsync switches on these same constants to route a
    /// chosen line to its callback.
    /// </summary>
    private const string SplitRightLine = "split-right";
    private const string SplitDownLine = "split-down";
    private const string MoveLine = "move";
    private const string CloseLine = "close";
    private const string CloseOthersLine = "close-others";
    /// <summary>
    /// Random per-instance prefix so tab element ids differ between several strips on one page;
    /// TabId appends the tab's index.
    /// </summary>
    private readonly string _id = $"editor-tabs-{Guid.NewGuid():N}";
    private ElementReference _list;
    /// <summary>
    /// Null until FocusSelectedAsync first runs, then reused for every later call and disposed in
    /// DisposeAsync.
    /// </summary>
    private IJSObjectReference? _focus;
    /// <summary>
    /// Set by CloseAsync and by keyboard navigation, then consumed once by OnAfterRenderAsync so
    /// focus follows the selection after the parent re-renders.
    /// </summary>
    private bool _focusSelected;
    /// <summary>
    /// Tab key and anchor of the open context menu, or null when no menu is shown.
    /// </summary>
    private (string Key, PopupOrigin Origin)? _menu;

    [Parameter]
    [EditorRequired]
    public required IReadOnlyList<EditorTabItem> Tabs { get; set; }

    [Parameter]
    public string? Selected { get; set; }

    [Parameter]
    public bool Focused { get; set; } = true;

    [Parameter]
    public bool CanMove { get; set; }

    [Parameter]
    [EditorRequired]
    public required string Label { get; set; }

    [Parameter]
    [EditorRequired]
    public required string CloseLabel { get; set; }

    [Parameter]
    public EventCallback<string> OnSelect { get; set; }

    [Parameter]
    public EventCallback<string> OnClose { get; set; }

    [Parameter]
    public EventCallback<string> OnCloseOthers { get; set; }

    [Parameter]
    public EventCallback<string> OnSplitRight { get; set; }

    [Parameter]
    public EventCallback<string> OnSplitDown { get; set; }

    [Parameter]
    public EventCallback<string> OnMoveToOtherGroup { get; set; }

    [Inject]
    private IJSRuntime Script { get; set; } = default!;

    [Inject]
    private IStringLocalizer<EditorTabs> Text { get; set; } = default!;

    /// <summary>
    /// Chooses which localized shortcut text appears beside Split Right, based on the operating
    /// system the code runs on.
    /// </summary>
    private string SplitShortcut
        => OperatingSystem.IsMacOS() || OperatingSystem.IsMacCatalyst()
            ? Text["EditorTabs_SplitShortcutMac"]
            : Text["EditorTabs_SplitShortcutOther"];

    public async ValueTask DisposeAsync()
    {
        if (_focus is not null)
        {
            try
            {
                await _focus.DisposeAsync();
            }
            catch (JSDisconnectedException)
            {
                // The Circuit is already gone. There is nothing left to release.
            }
        }
    }

    /// <summary>
    /// The first call imports the module and later calls reuse it, so a parent can call this at any
    /// time after the list has rendered.
    /// </summary>
    public async ValueTask FocusSelectedAsync()
    {
        _focus ??= await Script.InvokeAsync<IJSObjectReference>("import", TheScript);
        await _focus.InvokeVoidAsync("focusSelected", _list);
    }

    /// <summary>
    /// Clearing the flag before awaiting keeps a render that happens during the await from focusing
    /// a second time.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (!_focusSelected)
        {
            return;
        }

        _focusSelected = false;
        await FocusSelectedAsync();
    }

    private string TabId(int index)
        => $"{_id}-{index}";

    /// <summary>
    /// Builds one tab's popup entries: an organize group with only the actions that have handlers,
    /// then a close group. Close is always present, and Close Others appears only when some other
    /// tab key exists. Example: with only OnSplitDown bound and two tabs, the result is Split Down,
    /// separator, Close, Close Others.
    /// </summary>
    private IReadOnlyList<PopupCell> MenuOf(string key)
    {
        var organize = new List<PopupCell>();
        if (OnSplitRight.HasDelegate)
        {
            organize.Add(new PopupLine
            {
                Key = SplitRightLine,
                Label = Text["EditorTabs_SplitRight"],
                Icon = "general/previewVertically",
                Shortcut = SplitShortcut
            });
        }

        if (OnSplitDown.HasDelegate)
        {
            organize.Add(new PopupLine { Key = SplitDownLine, Label = Text["EditorTabs_SplitDown"], Icon = "general/previewHorizontally" });
        }

        // Moving needs both the parent's permission and a handler.
        if (CanMove && OnMoveToOtherGroup.HasDelegate)
        {
            organize.Add(new PopupLine { Key = MoveLine, Label = Text["EditorTabs_MoveToOtherGroup"] });
        }

        var close = new List<PopupCell>
        {
            new PopupLine { Key = CloseLine, Label = Text["EditorTabs_Close"] }
        };
        if (OnCloseOthers.HasDelegate && Tabs.Any(tab => tab.Key != key))
        {
            close.Add(new PopupLine { Key = CloseOthersLine, Label = Text["EditorTabs_CloseOthers"] });
        }

        // A separator goes only between two non-empty groups, so a menu with nothing to organize
        // starts directly with Close.
        return organize.Count == 0
            ? close
            : [.. organize, new PopupSeparator(), .. close];
    }

    private void OpenMenu(string key, PopupOrigin origin)
    {
        _menu = (key, origin);
    }

    private void CloseMenu()
    {
        _menu = null;
    }

    /// <summary>
    /// The menu is cleared first so it is gone on the next render whatever the callback does; an
    /// unknown line key does nothing.
    /// </summary>
    private Task ChooseAsync(string key, PopupLine line)
    {
        _menu = null;
        return line.Key switch
        {
            SplitRightLine => OnSplitRight.InvokeAsync(key),
            SplitDownLine => OnSplitDown.InvokeAsync(key),
            MoveLine => OnMoveToOtherGroup.InvokeAsync(key),
            CloseLine => CloseAsync(key),
            CloseOthersLine => OnCloseOthers.InvokeAsync(key),
            _ => Task.CompletedTask
        };
    }

    /// <summary>
    /// Every close path (keyboard, tab button and menu) goes through here so focus returns to
    /// whichever tab the parent selects next.
    /// </summary>
    private Task CloseAsync(string key)
    {
        _focusSelected = true;
        return OnClose.InvokeAsync(key);
    }

    private Task PressAsync(KeyboardEventArgs pressed)
    {
        // Keys act on the selected tab; when Selected matches no tab, including an empty list,
        // every key is ignored.
        var active = Tabs.ToList().FindIndex(tab => tab.Key == Selected);
        if (active < 0)
        {
            return Task.CompletedTask;
        }

        if (pressed is { Key: "ContextMenu" } or { Key: "F10", ShiftKey: true })
        {
            OpenMenu(Tabs[active].Key, PopupOrigin.Beside(TabId(active)));
            return Task.CompletedTask;
        }

        if (pressed.Key is "Delete" or "Backspace")
        {
            return CloseAsync(Tabs[active].Key);
        }

        // Checked after the menu and close keys, so Shift+F10 still opens the menu, while modified
        // navigation keys are left alone.
        if (pressed.AltKey || pressed.CtrlKey || pressed.MetaKey)
        {
            return Task.CompletedTask;
        }

        var count = Tabs.Count;
        // Arrows wrap: with 4 tabs and index 3 active, ArrowRight gives (3+1)%4 = 0, and at index
        // 0 ArrowLeft gives (0-1+4)%4 = 3.
        var next = pressed.Key switch
        {
            "ArrowRight" => (active + 1) % count,
            "ArrowLeft" => (active - 1 + count) % count,
            "Home" => 0,
            "End" => count - 1,
            _ => active
        };
        // Other keys, and arrows on a single tab where (0+1)%1 = 0, leave next equal to active, so
        // nothing is selected again.
        if (next == active)
        {
            return Task.CompletedTask;
        }

        // The focus moves with the selection before the selected panel mounts.
        // Waiting for that new panel here would leave every screen-reader read
        // until its asynchronous panel load finishes.
        _focusSelected = true;
        return OnSelect.InvokeAsync(Tabs[next].Key);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "editor-tabs");
        builder.AddAttribute(2, "role", "tablist");
        builder.AddAttribute(3, "aria-label", Label);
        builder.AddAttribute(4, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, PressAsync));
        builder.AddElementReferenceCapture(5, element => _list = element);
        for (var index = 0; index < Tabs.Count; index++)
        {
            var tab = Tabs[index];
            builder.OpenComponent<Tab>(6);
            // Ids come from positions, so the menu anchor built from TabId(active) in PressAsync
            // finds the same element.
            builder.AddComponentParameter(7, "Id", TabId(index));
            builder.AddComponentParameter(8, "Text", tab.Text);
            builder.AddComponentParameter(9, "Title", tab.Title);
            builder.AddComponentParameter(10, "Controls", tab.Controls);
            builder.AddComponentParameter(11, "Selected", tab.Key == Selected);
            builder.AddComponentParameter(12, "Inactive", !Focused);
            builder.AddComponentParameter(13, "Dimmed", true);
            builder.AddComponentParameter(14, "CloseLabel", CloseLabel);
            // These lambdas capture this iteration's tab, so each callback reports its own tab's
            // key.
            builder.AddComponentParameter(15, "OnSelect", EventCallback.Factory.Create(this, () => OnSelect.InvokeAsync(tab.Key)));
            builder.AddComponentParameter(16, "OnClose", EventCallback.Factory.Create(this, () => CloseAsync(tab.Key)));
            builder.AddComponentParameter(17, "OnMenu", EventCallback.Factory.Create<MouseEventArgs>(this, pressed => OpenMenu(tab.Key, PopupOrigin.At(pressed.ClientX, pressed.ClientY))));
            builder.AddComponentParameter(18, "Before", (RenderFragment)(before =>
            {
                before.OpenComponent<Icon>(19);
                before.AddComponentParameter(20, "Name", tab.Icon);
                before.CloseComponent();
            }));
            // Keying by tab key lets Blazor keep each Tab component with its tab when tabs are
            // reordered, added or removed.
            builder.SetKey(tab.Key);
            builder.CloseComponent();
        }

        builder.CloseElement();

        // The menu's items are rebuilt on each render from the current tabs and bound callbacks.
        if (_menu is { } menu)
        {
            builder.OpenComponent<ContextMenu>(21);
            builder.AddComponentParameter(22, "Items", MenuOf(menu.Key));
            builder.AddComponentParameter(23, "Label", (string)Text["EditorTabs_Menu"]);
            builder.AddComponentParameter(24, "Origin", menu.Origin);
            // The tab key captured when the menu opened is the one passed on, not the current
            // selection.
            builder.AddComponentParameter(25, "OnChoose", EventCallback.Factory.Create<PopupLine>(this, line => ChooseAsync(menu.Key, line)));
            builder.AddComponentParameter(26, "OnClose", EventCallback.Factory.Create(this, CloseMenu));
            builder.CloseComponent();
        }
    }
}
