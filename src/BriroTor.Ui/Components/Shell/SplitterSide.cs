namespace BriroTor.Ui.Components.Shell;

/// <summary>
/// Which area a <see cref="Splitter"/> resizes: the one before it or the one after it.
/// </summary>
public enum SplitterSide
{
    Before = 0,
    After = 1,
}
