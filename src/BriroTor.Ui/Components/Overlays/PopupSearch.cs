namespace BriroTor.Ui.Components.Overlays;

/// <summary>The search box at a popup's top; what is typed comes back through the popup's OnSearch.</summary>
public sealed record PopupSearch : PopupCell
{
    /// <summary>The empty box's prompt, which is also its accessible name.</summary>
    public required string Placeholder { get; init; }

    /// <summary>What is searched for now.</summary>
    public string Value { get; init; } = string.Empty;
}
