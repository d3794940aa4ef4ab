using Jalronor.Sdk.Composition.Settings;
using Jalronor.Sdk.Desktop.Updates;
using Microsoft.Extensions.Options;

namespace Jalronor.Sdk.Desktop;

/// <summary>Where the desktop application looks for updates, and what it counts itself as.</summary>
/// <remarks>
/// <para>
/// With <see name="Feed"/> and <see name="CurrentVersion"/> unset, no update is ever required. An application
/// enables updates by naming both, for example:
/// </para>
/// <para>
/// DesktopUpdates:Feed = 'https://downloads.example/desktop'
/// DesktopUpdates:CurrentVersion = '1.4.0'
/// </para>
/// <para>
/// An update is mandatory when the policy at <c>policy.json</c>, beneath <see name="Feed"/>, names a
/// <c>minimumVersion</c> newer than <see name="CurrentVersion"/>. The policy is read anew each time it is asked,
/// so publishing a new policy takes effect without restarting the desktop.
/// </para>
/// </remarks>
[Setting(Excluded = true)]
public sealed class DesktopUpdatesOptions
{
    public const string SectionName = "DesktopUpdates";

    /// <summary>The bucket of versions of the application; relative addresses such as <c>policy.json</c> are resolved beneath it.</summary>
    public Uri? Feed { get; set; }

    /// <summary>The version the desktop counts as its application, which a version published to <see name="Feed"/> is counted against to decide one is required.</summary>
    public string? CurrentVersion { get; set; }

    /// <summary>Which channel of updates the desktop follows.</summary>
    public DesktopUpdateChannel Channel { get; set; }
}

/// <summary>It validates <see cref="DesktopUpdatesOptions"/> of its values, so a typo is reported where the options are read.</summary>
public sealed class DesktopUpdatesOptionsValidator : IValidateOptions<DesktopUpdatesOptions>
{
    /// <summary>
    /// Checks run in order and return at the first failure, so only one problem is reported at a
    /// time.
    /// </summary>
    public ValidateOptionsResult Validate(string? name, DesktopUpdatesOptions options)
    {
        ArgumentNullException.ThrowIfNull(options);

        // This rejects the Unknown value the channel converter gives for text naming no channel,
        // and any number outside the members.
        if (!Enum.IsDefined(options.Channel))
            return ValidateOptionsResult.Fail(
                $"The {DesktopUpdatesOptions.SectionName}:{nameof(DesktopUpdatesOptions.Channel)} option is not one " +
                $"of the channels of updates: {string.Join(", ", Enum.GetNames<DesktopUpdateChannel>())}.");

        // Relative text fails here. An empty relative address passes and then counts as no feed,
        // since FeedAddress returns null for it.
        if (options.Feed is { IsAbsoluteUri: false, OriginalString.Length: > 0 } feed)
            return ValidateOptionsResult.Fail(
                $"The {DesktopUpdatesOptions.SectionName}:{nameof(DesktopUpdatesOptions.Feed)} option " +
                $"'{options.Feed}' is not an absolute address of the bucket of versions.");

        // Whitespace counts as unset. This is allowed only while no feed is named.
        if (string.IsNullOrWhiteSpace(options.CurrentVersion))
        {
            // Without it, a version published to the feed can never be required, so the feed would not mean what it says.
            return options.FeedAddress() is not null
                ? ValidateOptionsResult.Fail(
                    $"The {DesktopUpdatesOptions.SectionName}:{nameof(DesktopUpdatesOptions.CurrentVersion)} option " +
                    $"is required beside a {nameof(DesktopUpdatesOptions.Feed)}, since it is " +
                    $"what a version published to the feed is compared to.")
                : ValidateOptionsResult.Success;
        }

        // The parsed value is dropped; this only ensures the policy's own parse of the same text
        // later succeeds.
        return SemanticVersion.TryParse(options.CurrentVersion, out _)
            ? ValidateOptionsResult.Success
            : ValidateOptionsResult.Fail(
                $"The {DesktopUpdatesOptions.SectionName}:{nameof(DesktopUpdatesOptions.CurrentVersion)} option " +
                $"'{options.CurrentVersion}' is not a semantic version, such as '1.4.0'.");
    }
}
