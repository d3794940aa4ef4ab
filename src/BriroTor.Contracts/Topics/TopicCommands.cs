namespace BriroTor.Contracts.Topics;

using BriroTor.Contracts.Clusters;

/// <summary>What a reassignment plan read back: the plan for each partition of the topic.</summary>
public sealed record ReassignmentPlanAnswer
{
    /// <summary>
    /// An empty list makes IsValid true and ChangesFactor false, because All holds over no items
    /// and Any finds none. A refused partition never counts toward ChangesFactor.
    /// </summary>
    public required IReadOnlyList<ReplicaPlan> Partitions { get; init; }

    /// <summary>True when every partition's plan was SAID — no refusals to walk.</summary>
    public bool IsValid => Partitions.All(partition => partition.Refused is null);

    /// <summary>True when at least one partition of the plan changes the REPLICATION FACTOR.</summary>
    public bool ChangesFactor => Partitions.Any(partition => partition.Refused is null && partition.ChangesFactor);

    /// <summary>The size this reassignment moves across the whole topic at the NEW placement, or <see langword="null"/> when it is not known.</summary>
    public long? MoveSize { get; init; }

    /// <summary>The shown headline of <see cref="MoveSize"/> (e.g., "~899 bytes"), so the view does not compose it.</summary>
    public string? MoveSizeShown { get; init; }
}

/// <summary>What asking KAFKA said about a topic's reassignments: the view, or why there is not one.</summary>
/// <remarks>
/// The split of <see cref="TopicAnswer.Invalid"/> versus a named failure
/// — carried to this question too, because "nothing is reassigning" and "we could
/// not ask" are not the same answer (a seam that could
/// not say must not be read as no).
/// </remarks>
public sealed record ReassignmentsAnswer
{
    public IReadOnlyList<PartitionReassignmentView> Partitions { get; init; }
    public ClusterRefusal? Refusal { get; init; }
}

/// <summary>One partition's in-flight transition: the placement wanted, and the delta against where it stands.</summary>
public sealed record ReassignmentView
{
    /// <summary>
    /// This is the wanted placement in full, not a delta. Standing on 1, 2, 3 and wanting 1, 2, 4
    /// gives Replicas 1, 2, 4, Adding 4 and Removing 3.
    /// </summary>
    public required IReadOnlyList<int> Replicas { get; init; }

    /// <summary>Placed relative to where the partition STANDS; empty when the move only shrinks.</summary>
    public required IReadOnlyList<int> Adding { get; init; }

    /// <summary>Leaving relative to where the partition STANDS; empty when nothing is replaced.</summary>
    public required IReadOnlyList<int> Removing { get; init; }
}
