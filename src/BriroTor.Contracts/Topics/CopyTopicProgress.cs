using BriroTor.Contracts.Clusters;

namespace BriroTor.Contracts.Topics;

/// <summary>One report from the copy the app is being asked to run.</summary>
public sealed record CopyTopicProgress
{
    /// <summary>Where the copy stands.</summary>
    public required CopyState State { get; init; }

    /// <summary>The partition this report is about. 0 when there is none.</summary>
    public int Partition { get; init; }

    /// <summary>How many partitions there are. 0 while that is not known.</summary>
    public int Partitions { get; init; }

    /// <summary>How much it has copied so far, in all.</summary>
    public long Copied { get; init; }

    /// <summary>How much there is to copy, in all. 0 while that is not known.</summary>
    public long Total { get; init; }

    /// <summary>
    /// Whether the source was deleted.
    /// </summary>
    public bool SourceDeleted { get; init; }

    /// <summary>Why it stopped on its own.</summary>
    public TopicRefusal? Refused { get; init; }

    /// <summary>
    /// Why it could not be asked at all. <see langword="null"/> whenever it was reached, no matter
    /// what it answered.
    /// </summary>
    public ClusterRefusal? Refusal { get; init; }
}
