/*
 * Immutable reason a topic request was refused, optionally tied to one field.
 */
namespace BriroTor.Contracts.Topics;

public sealed record TopicRefusal
{
    public required TopicField? Field { get; init; }
    public required TopicRefusalReason Reason { get; init; }
    public required string Detail { get; init; }
}
