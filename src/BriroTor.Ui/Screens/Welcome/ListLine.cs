namespace BriroTor.Ui.Screens.Welcome;

/// <summary>
/// A row of the start page's connection list: a connection, a folder, or the favorites heading.
/// </summary>
internal abstract record ListLine
{
    /// <summary>
    /// The element id of the row as a listbox option, which the keyboard selection and
    /// <c>aria-activedescendant</c> name; null for a row that is not an option.
    /// </summary>
    public abstract string? OptionId { get; }

    /// <summary>The row's render key, unique in the list.</summary>
    public abstract string Key { get; }
}
