using Jalronor.Sdk.Domain;

using BriroTor.Domain.Topics;

namespace BriroTor.Application.Topics;

/// <summary>The answer of the query of the topics that exist in a cluster.</summary>
public sealed record TopicListing
{
    /// <summary>
    /// Only the two factories call this, so Topics is null exactly when Result is a failure.
    /// </summary>
    private TopicListing(IReadOnlyList<TopicSummary>? topics, Result result)
    {
        Topics = topics;
        Result = result;
    }

    /// <summary>The topics that exist in the cluster.</summary>
    public IReadOnlyList<TopicSummary>? Topics { get; }

    /// <summary>The outcome of the query.</summary>
    public Result Result { get; }

    /// <summary>A listing with the topics that exist in a cluster.</summary>
    public static TopicListing Listed(IReadOnlyList<TopicSummary> topics)
    {
        // A successful listing always carries a list, though it may be empty.
        ArgumentNullException.ThrowIfNull(topics);

        return new TopicListing(topics, Result.Success());
    }

    /// <summary>A listing of a call that did not answer.</summary>
    public static TopicListing Refused(Error error) => new(null, Result.Failure(error));
}
