namespace Jalronor.Sdk.Desktop.Updates;

/// <summary>The few parts of the desktop's options the feed and the policy both read, so both read them alike.</summary>
internal static class DesktopUpdatesOptionsExtensions
{
    /// <summary>The bucket of versions the options provide, with the terminating slash its relative addresses require to resolve within it.</summary>
    public static Uri? FeedAddress(this DesktopUpdatesOptions options)
    {
        var address = options.Feed;

        // A missing or relative feed counts as no feed.
        if (address is null || !address.IsAbsoluteUri)
            return null;

        var absolute = address.AbsoluteUri;

        // Without the trailing slash a relative address would replace the last segment instead of
        // resolving beneath it.
        return absolute.EndsWith('/') ? address : new Uri(absolute + "/");
    }
}
