namespace BriroTor.Ui.Components.Shell;

/// <summary>
/// The window edge a <see cref="VerticalStripe"/> runs along.
/// </summary>
public enum StripeSide
{
    Left = 0,
    Right = 1,
}
