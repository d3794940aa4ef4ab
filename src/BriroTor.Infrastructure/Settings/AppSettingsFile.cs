using System.Text.Json;
using BriroTor.Application.Settings;
using BriroTor.Domain.Settings;
using Jalronor.Sdk.Desktop.Storage;
using Microsoft.Extensions.Logging;

namespace BriroTor.Infrastructure.Settings;

/// <summary>
/// The settings file, under the application data folder — the JSON wherein the theme,
/// the density, the culture and the update channel of Garvotec live. A file that cannot be read is
/// read as the defaults. An absent file is the same silent defaults; an unreadable one is logged,
/// for the trace's sake.
/// </summary>
public sealed partial class AppSettingsFile : IAppSettingsRepository
{
    /// <summary>The file of the settings, beside the data of the application.</summary>
    public const string FileName = "settings.json";

    /// <summary>English, indented, the names camelCased.</summary>
    private static readonly JsonSerializerOptions Format = new(JsonSerializerDefaults.Web)
    {
        WriteIndented = true
    };

    private readonly IAppDataFolder _folder;
    private readonly ILogger<AppSettingsFile> _log;

    /// <summary>A turn at a time at the file.</summary>
    private readonly SemaphoreSlim _turn = new(1, 1);

    public AppSettingsFile(IAppDataFolder folder, ILogger<AppSettingsFile> log)
    {
        ArgumentNullException.ThrowIfNull(folder);
        ArgumentNullException.ThrowIfNull(log);
        _folder = folder;
        _log = log;
    }

    /// <summary>The file, beside the data of the application.</summary>
    private string ThePath => Path.Combine(_folder.Path, FileName);

    public async Task<AppSettings> GetAsync(CancellationToken cancellationToken)
    {
        // One turn at a time for readers and writers alike, so a read never meets the file while a
        // save is moving it into place.
        await _turn.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            return await ReadAsync(cancellationToken).ConfigureAwait(false);
        }
        finally
        {
            // Released in finally, so a read that throws does not leave every later caller waiting
            // on the turn.
            _turn.Release();
        }
    }

    public async Task SaveAsync(AppSettings settings, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(settings);
        await _turn.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            // On a first save the data folder may not exist yet; creating it when it does exist
            // does nothing.
            Directory.CreateDirectory(_folder.Path);
            // A temporary file, and the move into place — a write the process ends in half would be
            // a settings file the next start could not read, and a settings file that cannot be
            // read is a settings file that is always the defaults.
            var temporary = $"{ThePath}.tmp";
            // WriteThrough asks that the bytes reach the disk before the move below, so the file
            // moved into place is a whole one.
            await using (var stream = new FileStream(
                temporary, FileMode.Create, FileAccess.Write, FileShare.None, 4096, FileOptions.WriteThrough))
            {
                // Names, not the numbers of the enums, are written, so reordering an enum does not
                // change what a stored file means.
                var record = new SettingsRecord
                {
                    Theme = NameOf(settings.Theme),
                    Density = NameOf(settings.Density),
                    Culture = settings.Culture,
                    UpdateChannel = NameOf(settings.UpdateChannel)
                };
                await JsonSerializer.SerializeAsync(stream, record, Format, cancellationToken).ConfigureAwait(false);
            }

            // The overwrite replaces an existing settings file; without it the move fails once a
            // file is there.
            File.Move(temporary, ThePath, overwrite: true);
        }
        finally
        {
            _turn.Release();
        }
    }

    /// <summary>English, as a file can be read with the eyes.</summary>
    private static string NameOf(AppTheme theme) => theme switch
    {
        AppTheme.Light => "light",
        AppTheme.Dark => "dark",
        AppTheme.LightWithLightHeader => "light-header",
        _ => "system",
    };

    /// <summary>English, as a file can be read with the eyes.</summary>
    private static string NameOf(AppDensity density) =>
        density == AppDensity.Compact ? "compact" : "comfortable";

    /// <summary>English, the names the type uses.</summary>
    private static string NameOf(AppUpdateChannel channel) =>
        channel == AppUpdateChannel.Beta ? "Beta" : "Stable";

    /// <summary>Reads a channel back; an absent name is the stable channel.</summary>
    private static AppUpdateChannel? ChannelNamed(string? name) => name switch
    {
        null or "Stable" => AppUpdateChannel.Stable,
        "Beta" => AppUpdateChannel.Beta,
        _ => null,
    };

    /// <summary>Reads a theme back; an absent name is the system theme.</summary>
    private static AppTheme? ThemeNamed(string? name) => name switch
    {
        null or "system" => AppTheme.System,
        "light" => AppTheme.Light,
        "dark" => AppTheme.Dark,
        "light-header" => AppTheme.LightWithLightHeader,
        _ => null,
    };

    /// <summary>Reads a density back; an absent name is the comfortable density.</summary>
    private static AppDensity? DensityNamed(string? name) => name switch
    {
        null or "comfortable" => AppDensity.Comfortable,
        "compact" => AppDensity.Compact,
        _ => null,
    };

    /// <summary>Reads the file; the defaults when there is no settings file yet, and the defaults when it cannot be read.</summary>
    private async Task<AppSettings> ReadAsync(CancellationToken cancellationToken)
    {
        // A first start has no file; that is the defaults, with nothing logged.
        if (!File.Exists(ThePath))
        {
            return AppSettings.Default;
        }

        SettingsRecord? record;
        try
        {
            // Only a broken JSON, an I/O failure or a denied access becomes the defaults; a
            // cancellation and any other exception reach the caller.
            record = JsonSerializer.Deserialize<SettingsRecord>(
                await File.ReadAllTextAsync(ThePath, cancellationToken).ConfigureAwait(false), Format);
        }
        catch (Exception exception) when (exception is JsonException or IOException or UnauthorizedAccessException)
        {
            record = null;
        }

        // An absent name takes its default, but one unknown name (a "sepia" theme, say) turns the
        // whole file into the defaults, the culture with it.
        if (record is not null && ThemeNamed(record.Theme) is { } theme
                               && DensityNamed(record.Density) is { } density
                               && ChannelNamed(record.UpdateChannel) is { } channel)
        {
            return AppSettings.Of(theme, density, record.Culture, channel);
        }

        // Logged on every read of such a file, until a save replaces it.
        Unreadable(_log, ThePath);
        return AppSettings.Default;
    }

    /// <summary>The stored settings could not be read; the defaults will serve until the next save.</summary>
    [LoggerMessage(EventId = 1, Level = LogLevel.Warning,
        Message = "The settings of Garvotec at {Path} could not be read; the default settings are used until the next save.")]
    private static partial void Unreadable(ILogger log, string path);
}
