using System.Collections.Generic;

namespace BriroTor.Contracts.Topics;

/// <summary>
/// What the operator's replica list comes to for one partition: the replicas the plan
/// names, whether it changes the replication factor, or the reason it was refused.
/// </summary>
public sealed record ReplicaPlan
{
    /// <summary>The partition the plan was read for.</summary>
    public required int Partition { get; init; }

    /// <summary>The replicas the plan names, in order.</summary>
    public required IReadOnlyList<int> Replicas { get; init; }

    /// <summary>Why the plan was refused; absent when it was accepted.</summary>
    public TopicRefusal? Refused { get; init; }

    /// <summary>True when the new list changes the replication factor.</summary>
    public bool ChangesFactor { get; init; }
}
