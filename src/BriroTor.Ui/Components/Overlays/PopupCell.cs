namespace BriroTor.Ui.Components.Overlays;

/// <summary>
/// One cell of a <see cref="Popup"/>: a line to pick, or a header, search box, separator or footer
/// around the lines.
/// </summary>
public abstract record PopupCell;
