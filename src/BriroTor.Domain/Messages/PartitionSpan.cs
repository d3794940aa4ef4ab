namespace BriroTor.Domain.Messages;

/// <summary>
/// One partition's share of a page, as computed by
/// <see cref="ReadRequest.SpanOf"/> from what the broker says about the topic.
/// </summary>
public sealed record PartitionSpan
{
    /// <summary>
    /// SpanOf builds a span only when From is below To, so each holds at least one offset, and it
    /// sets Reached equal to From.
    /// </summary>
    public required int Partition { get; init; }

    /// <summary>The first offset this page is asked to read.</summary>
    public required long From { get; init; }

    /// <summary>The end of the page, exclusive.</summary>
    public required long To { get; init; }

    /// <summary>
    /// What is still present there: the start, unless compaction or a size cap
    /// has advanced it.
    /// </summary>
    public required long Floor { get; init; }

    /// <summary>
    /// How far reading has got within the span; it begins at <see cref="From"/>.
    /// </summary>
    public required long Reached { get; init; }
}
