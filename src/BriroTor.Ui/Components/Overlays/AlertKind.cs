namespace BriroTor.Ui.Components.Overlays;

/// <summary>
/// The urgency an <see cref="Alert"/> is drawn in; each kind has its own icon.
/// </summary>
public enum AlertKind
{
    Warning,
    Question,
    Error,
}
