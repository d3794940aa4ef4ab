using BriroTor.Ui.Components.Overlays;

namespace BriroTor.Ui.Components.Trees;

/// <summary>
/// A right-click context-menu request, keyed by the raising tree's id.
/// </summary>
/// <remarks>
/// Depends on <see cref="PopupOrigin"/> from the overlays namespace to anchor the
/// opened menu at the click point.
/// </remarks>
public sealed record TreeMenuRequest
{
    /// <summary>The tree component id that raised the request.</summary>
    public required string Key { get; init; }

    /// <summary>The click point anchoring the opened menu.</summary>
    public required PopupOrigin Origin { get; init; }
}
