using BriroTor.Contracts.Clusters;

namespace BriroTor.Contracts.Topics;

/// <summary>What happened when asked to add partitions to a topic.</summary>
public sealed partial record AddPartitionsAnswer
{
    /// <summary>Got the partitions it was asked to, which now number this many in all.</summary>
    public static AddPartitionsAnswer Done(int partitions)
    {
        // The count is the topic's total after adding, never the number added, so it is at least
        // 1; 0 or less throws.
        ArgumentOutOfRangeException.ThrowIfLessThan(partitions, 1);
        return new() { Partitions = partitions };
    }

    /// <summary>
    /// Was not asked, because what it was asked for was not right by its own rules.
    /// </summary>
    public static AddPartitionsAnswer Invalid(TopicRefusal refused)
    {
        // A null reason would leave all three properties null, an answer with no outcome at all.
        ArgumentNullException.ThrowIfNull(refused);
        return new() { Refused = refused };
    }

    /// <summary>Could not be asked, as the cluster refused.</summary>
    public static AddPartitionsAnswer RefusedBy(ClusterRefusal refusal)
    {
        // Same rule for the cluster's refusal.
        ArgumentNullException.ThrowIfNull(refusal);
        return new() { Refusal = refusal };
    }

    /// <summary>The partitions it now has in all, when it got them.</summary>
    public int? Partitions { get; init; }

    /// <summary>Why it was not asked, when what it was asked for was not right by its own rules.</summary>
    public TopicRefusal? Refused { get; init; }

    /// <summary>
    /// Why it could not be asked at all. <see langword="null"/> whenever it was reached, no
    /// matter what it answered with.
    /// </summary>
    public ClusterRefusal? Refusal { get; init; }
}
