namespace BriroTor.Ui.Primitives.Inputs;

/// <summary>One choice of a <see cref="Dropdown"/>.</summary>
public sealed record DropdownOption
{
    /// <summary>Stable identity, the dropdown's value when chosen.</summary>
    public required string Key { get; init; }

    /// <summary>Visible text of the choice.</summary>
    public required string Text { get; init; }

    /// <summary>More about the choice, e.g. why it is disabled; shown as its tooltip.</summary>
    public string? Hint { get; init; }

    /// <summary>Whether the choice cannot be picked.</summary>
    public bool Disabled { get; init; }
}
