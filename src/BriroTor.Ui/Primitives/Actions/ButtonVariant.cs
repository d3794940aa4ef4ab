namespace BriroTor.Ui.Primitives.Actions;

/// <summary>
/// How a <see cref="Button"/> is painted: secondary, the outlined action, is the default;
/// primary carries the fill.
/// </summary>
public enum ButtonVariant
{
    Secondary = 0,
    Primary = 1,
}
