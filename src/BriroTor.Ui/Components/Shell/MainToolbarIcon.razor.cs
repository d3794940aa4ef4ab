using BriroTor.Ui.Primitives.Icons;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace BriroTor.Ui.Components.Shell;

/// <summary>
/// A runtime-owned control seated in the main toolbar - an icon button that opens a menu.
///
/// <para>
/// The host supplies the identity - the <see cref="Id"/> of the button element, the
/// <see cref="Icon"/> from its sprite, and the <see cref="Label"/> a control without words must
/// own - plus the current open state.
/// </para>
/// </summary>
public sealed partial class MainToolbarIcon : ComponentBase
{
    /// <summary>The element id of the button.</summary>
    [Parameter, EditorRequired]
    public required string Id { get; set; }

    /// <summary>The icon's name in the sprite.</summary>
    [Parameter, EditorRequired]
    public required string Icon { get; set; }

    /// <summary>The control's name - its title, its accessible name, and what a screen reader reads aloud.</summary>
    [Parameter, EditorRequired]
    public required string Label { get; set; }

    /// <summary>Whether the menu this control opens is showing - surfaced as <c>aria-expanded</c>.</summary>
    [Parameter]
    public bool Expanded { get; set; }

    /// <summary>The button was clicked - the bar toggles its menu through this callback.</summary>
    [Parameter]
    public EventCallback OnClick { get; set; }
}
