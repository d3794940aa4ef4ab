namespace BriroTor.Ui.Screens.Welcome;

/// <summary>
/// The header row of the listing for the favorites.
/// </summary>
/// <remarks>
/// It is not an option, so it has no option id; its key is a fixed value.
/// </remarks>
internal sealed record FavoritesLine : ListLine
{
    public override string? OptionId => null;
    /// <summary>
    /// Every FavoritesLine shares this constant key, since there is no option id to build one from.
    /// </summary>
    public override string Key => "favorites";
}
