namespace BriroTor.Infrastructure.Connections.Imports;

/// <summary>
/// Where the kaf CLI keeps its config. The default takes $HOME first — on
/// Windows too.
/// </summary>
public sealed class KafConfigOptions
{
    /// <summary>
    /// Replaces the computed location.
    /// </summary>
    public string? ConfigFile { get; set; }

    /// <summary>
    /// The configured path, else .kaf/config under $HOME, or under the user
    /// profile when HOME is unset or empty.
    /// </summary>
    internal string TheConfigFile =>
        ConfigFile
        ?? Path.Combine(Environment.GetEnvironmentVariable("HOME") is { Length: > 0 } home
                ? home
                : Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
            ".kaf", "config");
}
