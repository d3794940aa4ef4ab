using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;

namespace BriroTor.Ui.Components.Overlays;

/// <summary>
/// A context menu: a column of cells to be chosen when opened by the pointer.
/// </summary>
public sealed partial class ContextMenu : ComponentBase, IDisposable
{
    /// <summary>
    /// How long the pointer has to stay put before a cell with a submenu opens it in its place.
    /// </summary>
    public static readonly TimeSpan HoverDelay = TimeSpan.FromMilliseconds(300);

    private const int TheWidth = 293;

    private Popup? _menu;
    private PopupLine? _open;
    private PopupOrigin? _aside;
    private ITimer? _pending;

    [Inject]
    private TimeProvider Clock { get; set; } = default!;

    /// <summary>
    /// The menu's own cells, which are lines and <see cref="PopupSeparator"/>s. A line's submenu holds
    /// lines without children of their own, and separators.
    /// </summary>
    [Parameter, EditorRequired]
    public required IReadOnlyList<PopupCell> Items { get; set; }

    /// <summary>
    /// What the menu is called, which is how a screen reader announces it.
    /// </summary>
    [Parameter, EditorRequired]
    public required string Label { get; set; }

    /// <summary>
    /// Where the menu is anchored, which is which corner of it the anchor's corresponding corner
    /// presses against.
    /// </summary>
    [Parameter]
    public PopupOrigin? Origin { get; set; }

    /// <summary>
    /// The user has chosen a cell.
    /// </summary>
    [Parameter]
    public EventCallback<PopupLine> OnChoose { get; set; }

    /// <summary>
    /// The user has finished with the menu without choosing anything from within it.
    /// </summary>
    [Parameter]
    public EventCallback OnClose { get; set; }

    /// <inheritdoc/>
    protected override void OnParametersSet()
    {
        // Checked on every parameter set so a bad cell fails at once rather than while rendering.
        var misplaced = Items.FirstOrDefault(item => item is not (PopupLine or PopupSeparator));

        if (misplaced is not null)
            throw new ArgumentException(
                "A context menu holds lines and separators, and was given a " + misplaced.GetType().Name + ".",
                nameof(Items));

        foreach (var children in Items.OfType<PopupLine>().Select(line => line.Children))
        {
            if (children is not null)
            {
                // Submenus are one level deep: a line in a submenu with children of its own is
                // rejected.
                var nested = children.FirstOrDefault(child => child is not (PopupLine { Children: null } or PopupSeparator));

                if (nested is not null)
                    throw new ArgumentException(
                        "A submenu holds lines without children and separators, and was given a " + nested.GetType().Name + ".",
                        nameof(Items));
            }
        }

        // A submenu that has gone with a new cell set no longer stands.
        if (_open is { } open && !Items.OfType<PopupLine>().Any(line => line.Key == open.Key && line.Submenu is not null))
            CloseSubmenu();
    }

    /// <summary>
    /// A timer left running would call back into a component that is gone.
    /// </summary>
    public void Dispose() => Cancel();

    private Task ChooseAsync(PopupLine line)
    {
        CloseSubmenu();

        return OnChoose.InvokeAsync(line);
    }

    private void Open(PopupLine line)
    {
        // Activation is both a click and a press of enter, so it can follow a hover opening the same cell.
        Cancel();

        // Without the rendered menu there is no element to anchor the submenu beside. Reopening
        // the line already open is skipped, so a click after a hover opening does not rebuild it.
        if (_menu is null || line.Submenu is null || _open?.Key == line.Key)
            return;

        _open = line;
        _aside = PopupOrigin.Aside(_menu.ElementIdOf(line));
    }

    private void CloseSubmenu()
    {
        Cancel();

        _open = null;
        _aside = null;
    }

    private void Hover(PopupLine line)
    {
        Cancel();

        // Hovering the open line keeps it open. With no submenu open, a plain line needs no timer.
        // With one open, a plain line still starts one so the submenu closes after the delay.
        if (_open?.Key == line.Key || (_open is null && line.Submenu is null))
            return;

        // The callback fires on a timer thread, so InvokeAsync marshals it back onto the renderer.
        // An infinite period makes it fire once.
        _pending = Clock.CreateTimer(
            _ => InvokeAsync(() => Stayed(line)),
            state: null,
            dueTime: HoverDelay,
            period: Timeout.InfiniteTimeSpan);
    }

    private void Stayed(PopupLine line)
    {
        if (line.Submenu is null)
            CloseSubmenu();
        else
            Open(line);

        // Needed because the timer, not a UI event, triggered this change.
        StateHasChanged();
    }

    /// <summary>
    /// Pointer over the submenu stops a pending switch away, so moving across other cells toward it
    /// does not close it.
    /// </summary>
    private void Stay() => Cancel();

    private void Cancel()
    {
        // Every new hover replaces the pending timer, so only the last cell the pointer rested on
        // acts.
        _pending?.Dispose();
        _pending = null;
    }
}
