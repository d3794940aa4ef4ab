namespace BriroTor.Contracts.Topics;

/// <summary>
/// A partition named in a request the cluster refused, and the reason
/// that names <em>this one</em> partition of the request rather than the
/// request as a whole.
/// </summary>
public sealed record PartitionRefusal
{
    /// <summary>
    /// The partition's number, in the topic's own numbering.
    /// </summary>
    public required int Partition { get; init; }

    /// <summary>
    /// Why the cluster would not change this partition, in the same terms
    /// every other topic refusal uses.
    /// </summary>
    public required TopicRefusal Refusal { get; init; }
}
