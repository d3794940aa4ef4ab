namespace BriroTor.Ui.Components.Overlays;

/// <summary>How a <see cref="PopupOrigin"/> anchors its popup.</summary>
internal enum PopupOriginKind
{
    At = 0,
    Beside = 1,
    Aside = 2,
}
