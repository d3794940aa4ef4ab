namespace BriroTor.Domain.Topics;

/// <summary>What electing a leader for one partition came to.</summary>
public sealed record PartitionElection
{
    public required int Partition { get; init; }

    public required PartitionElectionState State { get; init; }

    /// <summary>Why the election was refused, in the cluster's words; empty otherwise.</summary>
    public string Detail { get; init; } = string.Empty;

    public static PartitionElection Elected(int partition) =>
        new() { Partition = partition, State = PartitionElectionState.Elected };

    /// <summary>The partition already had the leader the election would give it.</summary>
    public static PartitionElection NotNeeded(int partition) =>
        new() { Partition = partition, State = PartitionElectionState.NotNeeded };

    public static PartitionElection Refused(int partition, string reason) =>
        new() { Partition = partition, State = PartitionElectionState.Refused, Detail = reason };
}
