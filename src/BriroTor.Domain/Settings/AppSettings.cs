namespace BriroTor.Domain.Settings;

/// <summary>
/// The application's preferences: how it looks (<see cref="Theme"/>) and in what language it is
/// shown (<see cref="Culture"/>).
///
/// <see cref="Of"/> validates, so no unsupported theme or empty culture can be expressed in one.
/// </summary>
public sealed record AppSettings
{
    /// <summary>What the application has if one has never chosen anything: the operating system's theme.</summary>
    public static AppSettings Default { get; } = new(AppTheme.System, AppDensity.Comfortable, culture: null, AppUpdateChannel.Stable);

    /// <summary>The general palette (<see cref="AppTheme"/>).</summary>
    public AppTheme Theme { get; }

    /// <summary>How tightly the content is laid out (<see cref="AppDensity"/>).</summary>
    public AppDensity Density { get; }

    /// <summary>The culture's name (like <c>es-ES</c>), or <c>null</c> if none is expressed.</summary>
    public string? Culture { get; }

    /// <summary>
    /// Which releases count when looking for a newer version (<see cref="AppUpdateChannel"/>).
    /// </summary>
    public AppUpdateChannel UpdateChannel { get; }

    /// <summary>
    /// The constructor is private, so every instance comes from Of or from Default, and both keep
    /// the rules below.
    /// </summary>
    private AppSettings(AppTheme theme, AppDensity density, string? culture, AppUpdateChannel updateChannel)
    {
        Theme = theme;
        Density = density;
        Culture = culture;
        UpdateChannel = updateChannel;
    }

    /// <summary>Preferences with <see cref="AppDensity.Comfortable"/>.</summary>
    public static AppSettings Of(AppTheme theme, string? culture)
        => Of(theme, AppDensity.Comfortable, culture);

    /// <summary>Preferences with theme, density and culture, on the stable channel.</summary>
    public static AppSettings Of(AppTheme theme, AppDensity density, string? culture)
        => Of(theme, density, culture, AppUpdateChannel.Stable);

    /// <summary>Own preferences: theme, density, culture and the channel of the updates.</summary>
    public static AppSettings Of(AppTheme theme, AppDensity density, string? culture, AppUpdateChannel updateChannel)
    {
        // IsDefined refuses numbers cast into the enum that name no member, such as (AppTheme)99.
        if (!Enum.IsDefined(theme))
        {
            throw new ArgumentOutOfRangeException(nameof(theme), theme, "The theme is none of the themes of Garvotec.");
        }

        if (!Enum.IsDefined(density))
        {
            throw new ArgumentOutOfRangeException(nameof(density), density, "The density is none of the densities of Garvotec.");
        }

        if (!Enum.IsDefined(updateChannel))
        {
            throw new ArgumentOutOfRangeException(nameof(updateChannel), updateChannel, "The channel is none of the channels of the updates of Garvotec.");
        }

        // A blank or whitespace-only culture is stored as null, meaning none chosen. Any other is
        // trimmed, so " es-ES " becomes "es-ES".
        return new AppSettings(theme, density, string.IsNullOrWhiteSpace(culture) ? null : culture.Trim(), updateChannel);
    }
}
