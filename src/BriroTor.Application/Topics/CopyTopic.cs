using Jalronor.Sdk.Application.Queries;
using BriroTor.Contracts.Topics;

namespace BriroTor.Application.Topics
{
    /// <summary>
    /// Copies a topic, or renames it when the source is deleted afterwards.
    /// </summary>
    /// <param name="Id">The connection the request was issued against.</param>
    /// <param name="Topic">The source topic.</param>
    /// <param name="NewName">The destination's name.</param>
    /// <param name="DeleteSource">Whether the source goes when the copy completes.</param>
    public sealed record CopyTopic(
        Guid Id,
        string Topic,
        string NewName,
        bool DeleteSource) : IStreamQuery<CopyTopicProgress>;
}
