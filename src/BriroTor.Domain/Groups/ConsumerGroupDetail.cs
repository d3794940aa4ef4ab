namespace BriroTor.Domain.Groups;

/// <summary>The full detail of one group.</summary> 
public sealed record ConsumerGroupDetail
{
    /// <summary>
    /// The private constructor routes construction through Of, so the rows are always joined and
    /// ordered.
    /// </summary>
    private ConsumerGroupDetail()
    {
    }

    /// <summary>The group's protocol state.</summary> 
    public required ConsumerGroupState State { get; init; }

    /// <summary>The broker coordinating the group, when reported.</summary> 
    public required int? Coordinator { get; init; }

    /// <summary>The members, assignments included.</summary> 
    public required IReadOnlyList<GroupMember> Members { get; init; }

    /// <summary>The per-partition progress, ordered by topic and partition.</summary> 
    public required IReadOnlyList<PartitionLag> Partitions { get; init; }

    /// <summary>The group's total lag over the partitions that report one.</summary> 
    public long TotalLag => Partitions.Sum(partition => partition.Lag ?? 0);

    /// <summary>Whether the group is a Dead shell with nothing committed - gone.</summary> 
    public bool IsGone => State == ConsumerGroupState.Dead && Partitions.Count == 0;

    /// <summary>Builds the detail, joining members, commits, and end offsets.</summary>
    public static ConsumerGroupDetail Of(
        ConsumerGroupState state,
        int? coordinator,
        IReadOnlyList<GroupMember> members,
        IReadOnlyDictionary<GroupPartition, long> committed,
        IReadOnlyDictionary<GroupPartition, long> ends)
    {
        ArgumentNullException.ThrowIfNull(members);
        ArgumentNullException.ThrowIfNull(committed);
        ArgumentNullException.ThrowIfNull(ends);

        var owners = new Dictionary<GroupPartition, PartitionOwner>();
        foreach (var member in members)
        {
            foreach (var partition in member.Assignments)
            {
                // If two members claim one partition, the first member listed keeps it.
                owners.TryAdd(partition, new PartitionOwner { ClientId = member.ClientId, Host = member.Host });
            }
        }

        // Rows cover partitions that are assigned or committed, matched by the record's value
        // equality. An assigned partition with no commit gets a null Committed, so its Lag is null
        // and TotalLag skips it. A partition missing from ends gets EndOffset 0, and Lag clamps at
        // 0. For example, commit 120 and end 150 give lag 30. Rows are ordered by ordinal topic
        // name, then partition number.
        return new ConsumerGroupDetail
        {
            State = state,
            Coordinator = coordinator,
            Members = members,
            Partitions = [.. owners.Keys
                .Union(committed.Keys)
                .OrderBy(partition => partition.Topic, StringComparer.Ordinal)
                .ThenBy(partition => partition.Partition)
                .Select(partition => new PartitionLag
                {
                    Topic = partition.Topic,
                    Partition = partition.Partition,
                    Committed = committed.TryGetValue(partition, out var offset) ? offset : null,
                    EndOffset = ends.GetValueOrDefault(partition),
                    Member = owners.GetValueOrDefault(partition),
                })],
        };
    }
}
