namespace BriroTor.Ui.Components.Shell;

/// <summary>
/// How a <see cref="Splitter"/> stands: vertical between columns, horizontal between rows.
/// </summary>
public enum SplitterOrientation
{
    Vertical = 0,
    Horizontal = 1,
}
