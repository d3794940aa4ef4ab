using Jalronor.Sdk.Domain;
using BriroTor.Domain.Topics;

namespace BriroTor.Application.Topics
{
    /// <summary>
    /// One read of a topic's configuration, as the gateway reports it.
    /// </summary>
    public sealed record ConfigListing
    {
        /// <summary>
        /// Only the two factories can build a listing. That keeps Entries non-null exactly when
        /// Result succeeded, which lets callers test Entries for null and then read Result.Error.
        /// </summary>
        private ConfigListing(IReadOnlyList<TopicConfigEntry>? entries, Result result)
        {
            Entries = entries;
            Result = result;
        }

        /// <summary>Gets the keys the topic carries, or <see langword="null"/> when they could not be read.</summary>
        public IReadOnlyList<TopicConfigEntry>? Entries { get; }

        /// <summary>Gets the listing's own result.</summary>
        public Result Result { get; }

        /// <summary>The configuration as the topic carries it.</summary>
        /// <param name="entries">The keys, with their values.</param>
        /// <returns>The succeeded listing.</returns>
        public static ConfigListing Described(IReadOnlyList<TopicConfigEntry> entries)
        {
            ArgumentNullException.ThrowIfNull(entries);
            return new ConfigListing(entries, Result.Success());
        }

        /// <summary>The configuration could not be read.</summary>
        /// <param name="error">Why.</param>
        /// <returns>The refused listing.</returns>
        public static ConfigListing Refused(Error error)
        {
            return new ConfigListing(null, Result.Failure(error));
        }
    }
}
