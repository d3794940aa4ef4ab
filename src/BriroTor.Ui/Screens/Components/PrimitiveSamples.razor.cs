using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using BriroTor.Ui.Primitives.Actions;
using BriroTor.Ui.Primitives.Feedback;
using BriroTor.Ui.Primitives.Icons;
using BriroTor.Ui.Primitives.Inputs;
using BriroTor.Ui.Primitives.Navigation;

namespace BriroTor.Ui.Screens.Components;

/// <summary>
/// The basic primitives, each in its own state.
/// </summary>
public sealed partial class PrimitiveSamples
{
    /// <summary>
    /// The anchor for the section heading.
    /// </summary>
    [Parameter, EditorRequired] public required string Id { get; set; }

    /// <summary>The icon names the sample row renders.</summary>
    private static readonly string[] TheIcons =
    [
        "general/search",
        "general/closeSmall",
        "general/closeSmallHovered",
        "general/show",
        "general/hide",
        "inline/browse",
        "status/error",
        "status/warning",
        "loader"
    ];

    /// <summary>The sizes the icon row renders each icon at.</summary>
    private static readonly int[] TheIconSizes = [16, 20, 28];

    /// <summary>The mechanisms the segmented buttons offer.</summary>
    private static readonly string[] TheMechanisms =
        ["PLAIN", "SCRAM-SHA-256", "SCRAM-SHA-512"];

    /// <summary>The initials the project icons are lettered with.</summary>
    private const string TheInitials = "Kq";

    private bool _firstOpen = true;
    private int _pressed;
    /// <summary>
    /// Starts on the second crumb so the status bar opens with a selected breadcrumb.
    /// </summary>
    private int? _crumb = 2;
    private bool _secondOpen;
    private bool _widgetPressed;
    /// <summary>
    /// Matches the first mechanism, the one the disabled group always shows selected.
    /// </summary>
    private string _mechanism = TheMechanisms[0];
    private string _name = string.Empty;
    private string _servers = string.Empty;
    private string _topic = string.Empty;
    /// <summary>
    /// Kept as a string because the numeric field binds text.
    /// </summary>
    private string _partitions = "1";
    private string _password = string.Empty;
    private string _search = string.Empty;

    [Inject] private IStringLocalizer<PrimitiveSamples> Text { get; set; } = null!;

    /// <summary>
    /// Every sample button and link adds to this count, shown under the heading; disabled ones are
    /// wired too.
    /// </summary>
    private void Press() => _pressed++;

    /// <summary>
    /// Pressing the selected crumb clears it to null so neither crumb shows selected; pressing the
    /// other crumb moves the selection. The first crumb has no handler and is never selected.
    /// </summary>
    private void ChooseCrumb(int level) => _crumb = _crumb == level ? null : level;
}
