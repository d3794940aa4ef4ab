namespace Jalronor.Sdk.Desktop.Updates
{
    /// <summary>The release notes that come with an update.</summary>
    internal static class ReleaseNotes
    {
        /// <summary>Returns the text of <paramref name="text"/>, or <c>null</c> when there is none.</summary>
        public static string? Of(string? text)
        {
            // Notes that are empty or only white space count as no notes, so a caller can test for
            // null alone.
            return string.IsNullOrWhiteSpace(text) ? null : text;
        }
    }
}
