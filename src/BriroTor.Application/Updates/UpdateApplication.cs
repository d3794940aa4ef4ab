namespace BriroTor.Application.Updates;

using Jalronor.Sdk.Desktop.Updates;

/// <summary>
/// The result of checking for an update the desktop can install.
/// </summary>
public sealed record UpdateCheck
{
    /// <summary>How the check ended, for the UI to say something honest about it.</summary>
    public required UpdateCheckOutcome Outcome { get; init; }

    /// <summary>The update, when <see cref="Outcome"/> is <see cref="UpdateCheckOutcome.Available"/>.</summary>
    public DesktopUpdate? Update { get; init; }
}

/// <summary>
/// An update the application has been told about and whether it is downloading.
/// </summary>
public sealed record OfferedUpdate
{
    /// <summary>The version.</summary>
    public required DesktopUpdate Update { get; init; }

    /// <summary>What's new, for the dialog.</summary>
    public string Notes => Update.Notes;

    /// <summary>True while its package downloads.</summary>
    public bool Downloading { get; init; }

    /// <summary>0 to 100, as far as the download has come.</summary>
    public int Progress { get; init; }

    /// <summary>True when the last download errored.</summary>
    public bool Failed { get; init; }
}
