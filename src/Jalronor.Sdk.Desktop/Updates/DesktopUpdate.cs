namespace Jalronor.Sdk.Desktop.Updates;

/// <summary>
/// A version of the application served by the feed, and the way to obtain it.
/// </summary>
public sealed record DesktopUpdate
{
    /// <summary>The version obtained, which the desktop compares with its own to decide the download is needed.</summary>
    public required string Version { get; init; }

    /// <summary>How the feed serves the version.</summary>
    public required DesktopUpdateMode Mode { get; init; }

    /// <summary>The address of the package, if the feed provides one.</summary>
    public Uri? PackageUri { get; init; }

    /// <summary>The notes the feed published beside the version, if it published any.</summary>
    public string? Notes { get; init; }

    /// <summary>Whether the feed orders the desktop to update, for a version the feed requires installed at once.</summary>
    public bool Mandatory { get; init; }

    /// <summary>Whether this version is a newer version of the application than a version the desktop counts as it.</summary>
    /// <remarks>Versions compare in semantic-version order; a version that either side cannot parse is never newer.</remarks>
    public bool IsNewerThan(string version)
    {
        // Null throws; only text that does not parse yields false.
        ArgumentNullException.ThrowIfNull(version);

        // Equal versions are not newer. Version 1.5.0 against 1.4.0 gives true, against 1.5.0
        // false.
        return SemanticVersion.TryParse(Version, out var obtained)
            && SemanticVersion.TryParse(version, out var counted)
            && obtained.CompareTo(counted) > 0;
    }
}
