namespace BriroTor.Ui.Screens.Components;

/// <summary>
/// One row in the "Themes" shown list — a theme card the user can choose.
/// </summary>
internal sealed record ThemeShown
{
    /// <summary>Theme card class.</summary>
    public required string Class { get; init; }
    /// <summary>Theme card display name.</summary>
    public required string Name { get; init; }
    /// <summary>Theme card Id.</summary>
    public required string Id { get; init; }
}
