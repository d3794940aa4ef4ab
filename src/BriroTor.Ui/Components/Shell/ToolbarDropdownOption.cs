namespace BriroTor.Ui.Components.Shell;

/// <summary>One choice of a <see cref="ToolbarDropdown"/>.</summary>
public sealed record ToolbarDropdownOption
{
    /// <summary>Stable identity, the dropdown's value when chosen.</summary>
    public required string Key { get; init; }

    /// <summary>Visible text of the choice.</summary>
    public required string Text { get; init; }
}
