// Stands in for a Kafka broker: the consumer groups, their members, rebalances and committed offsets.
namespace KafkaBroker;

/// <summary>A member of a group, as it joined.</summary>
internal sealed class Member(string id)
{
    public string Id { get; } = id;
    public string? InstanceId { get; set; }
    public string ClientId { get; set; } = "";
    public int SessionTimeoutMs { get; set; }
    public int RebalanceTimeoutMs { get; set; }
    public List<(string Name, byte[] Metadata)> Protocols { get; set; } = [];
    public byte[] Metadata { get; set; } = [];
    public byte[] Assignment { get; set; } = [];
    public DateTimeOffset LastSeen { get; set; } = DateTimeOffset.UtcNow;
    public TaskCompletionSource<JoinResult>? Joining { get; set; }
    public TaskCompletionSource<(short Error, byte[] Assignment)>? Syncing { get; set; }
}

/// <summary>A group: its state as the protocol names it, generation, members and committed offsets.</summary>
internal sealed class Group(string id)
{
    public string Id { get; } = id;
    public string State { get; set; } = "Empty";
    public string ProtocolType { get; set; } = "";
    public string Protocol { get; set; } = "";
    public string Leader { get; set; } = "";
    public int Generation { get; set; }
    public DateTimeOffset RebalanceDeadline { get; set; }
    public Dictionary<string, Member> Members { get; } = new(StringComparer.Ordinal);
    /// <summary>
    /// Committed offsets stay until the group is deleted. A Kafka broker also expires them after
    /// offsets.retention.minutes.
    /// </summary>
    public Dictionary<(string Topic, int Partition), (long Offset, string? Metadata)> Offsets { get; } = [];
}

/// <summary>What a JoinGroup answers; only the leader gets the members.</summary>
internal sealed record JoinResult(short Error, int Generation, string Protocol, string Leader, string MemberId, IReadOnlyList<Member> Members);

/// <summary>The group coordinator of all three brokers (each group belongs to one, see <see cref="Cluster.CoordinatorOf"/>).</summary>
internal sealed class GroupCoordinator
{
    private readonly object _gate = new();
    private readonly Dictionary<string, Group> _groups = new(StringComparer.Ordinal);

    public GroupCoordinator() => _ = SweepAsync();

    public Task<JoinResult> Join(string groupId, string memberId, string? instanceId, string clientId, int sessionTimeoutMs,
        int rebalanceTimeoutMs, string protocolType, List<(string Name, byte[] Metadata)> protocols)
    {
        lock (_gate)
        {
            var group = Get(groupId, create: true)!;
            if (memberId.Length > 0 && !group.Members.ContainsKey(memberId))
                return Task.FromResult(Failed(Errors.UnknownMemberId, memberId));
            if (group.Members.Count > 0 && group.ProtocolType != protocolType
                || group.Members.Count > 0 && !protocols.Any(p => group.Members.Values.All(m => m.Protocols.Any(q => q.Name == p.Name))))
                return Task.FromResult(Failed(Errors.InconsistentGroupProtocol, memberId));
            // A member with no id is admitted in the same call, whereas from JoinGroup v4 a Kafka
            // broker first answers MemberIdRequired with the new id. A static member that rejoins
            // without its member id also gets a new entry here instead of replacing its old one by
            // instance id.
            var member = memberId.Length > 0 ? group.Members[memberId] : new Member($"{clientId}-{Guid.NewGuid()}");
            group.Members[member.Id] = member;
            group.ProtocolType = protocolType;
            (member.InstanceId, member.ClientId, member.SessionTimeoutMs, member.RebalanceTimeoutMs, member.Protocols) =
                (instanceId, clientId, sessionTimeoutMs, rebalanceTimeoutMs, protocols);
            member.LastSeen = DateTimeOffset.UtcNow;
            member.Joining?.TrySetResult(Failed(Errors.RebalanceInProgress, member.Id));
            member.Joining = new TaskCompletionSource<JoinResult>(TaskCreationOptions.RunContinuationsAsynchronously);
            var waiting = member.Joining.Task;
            // Every join starts a rebalance, even a follower rejoining a Stable group with
            // unchanged protocols, which a Kafka broker answers with the current generation.
            Rebalance(group);
            // There is no initial rebalance delay: an empty group's first generation starts as
            // soon as its members have joined, without Kafka's group.initial.rebalance.delay.ms
            // wait.
            CompleteJoin(group, force: false);
            return waiting;
        }
    }

    public Task<(short Error, byte[] Assignment)> Sync(string groupId, int generation, string memberId, List<(string Member, byte[] Assignment)> assignments)
    {
        lock (_gate)
        {
            var group = Get(groupId, create: false);
            if (group is null || !group.Members.TryGetValue(memberId, out var member)) return Task.FromResult((Errors.UnknownMemberId, Array.Empty<byte>()));
            if (generation != group.Generation) return Task.FromResult((Errors.IllegalGeneration, Array.Empty<byte>()));
            member.LastSeen = DateTimeOffset.UtcNow;
            if (group.State == "PreparingRebalance") return Task.FromResult((Errors.RebalanceInProgress, Array.Empty<byte>()));
            if (group.State == "CompletingRebalance" && memberId == group.Leader)
            {
                foreach (var each in group.Members.Values)
                {
                    each.Assignment = assignments.FirstOrDefault(a => a.Member == each.Id).Assignment ?? [];
                    each.Syncing?.TrySetResult((Errors.None, each.Assignment));
                    each.Syncing = null;
                }
                group.State = "Stable";
            }
            if (group.State == "Stable") return Task.FromResult((Errors.None, member.Assignment));
            member.Syncing = new TaskCompletionSource<(short, byte[])>(TaskCreationOptions.RunContinuationsAsynchronously);
            return member.Syncing.Task;
        }
    }

    public short Heartbeat(string groupId, int generation, string memberId)
    {
        lock (_gate)
        {
            var group = Get(groupId, create: false);
            if (group is null || !group.Members.TryGetValue(memberId, out var member)) return Errors.UnknownMemberId;
            member.LastSeen = DateTimeOffset.UtcNow;
            if (group.State == "PreparingRebalance") return Errors.RebalanceInProgress;
            return generation == group.Generation ? Errors.None : Errors.IllegalGeneration;
        }
    }

    public short Leave(string groupId, string memberId)
    {
        lock (_gate)
        {
            var group = Get(groupId, create: false);
            if (group is null || !group.Members.ContainsKey(memberId)) return Errors.UnknownMemberId;
            Remove(group, [memberId]);
            return Errors.None;
        }
    }

    /// <summary>Stores offsets; a member commits in its generation, a client outside any group only to an empty group.</summary>
    public short Commit(string groupId, int generation, string memberId, IEnumerable<(string Topic, int Partition, long Offset, string? Metadata)> offsets)
    {
        lock (_gate)
        {
            var group = Get(groupId, create: true)!;
            if (generation >= 0 || memberId.Length > 0)
            {
                if (!group.Members.TryGetValue(memberId, out var member)) return Errors.UnknownMemberId;
                if (generation != group.Generation) return Errors.IllegalGeneration;
                if (group.State == "PreparingRebalance") return Errors.RebalanceInProgress;
                member.LastSeen = DateTimeOffset.UtcNow;
            }
            else if (group.Members.Count > 0) return Errors.UnknownMemberId;
            foreach (var (topic, partition, offset, metadata) in offsets) group.Offsets[(topic, partition)] = (offset, metadata);
            return Errors.None;
        }
    }

    /// <summary>The committed offsets of a group, all of them when <paramref name="topics"/> is null.</summary>
    public List<(string Topic, int Partition, long Offset, string? Metadata)> Committed(string groupId, List<(string Topic, List<int> Partitions)>? topics)
    {
        lock (_gate)
        {
            var offsets = Get(groupId, create: false)?.Offsets ?? [];
            if (topics is null) return offsets.Select(o => (o.Key.Topic, o.Key.Partition, o.Value.Offset, o.Value.Metadata)).ToList();
            return topics.SelectMany(t => t.Partitions.Select(p =>
                offsets.TryGetValue((t.Topic, p), out var o) ? (t.Topic, p, o.Offset, o.Metadata) : (t.Topic, p, -1L, (string?)null))).ToList();
        }
    }

    /// <summary>A snapshot of the groups that <paramref name="owns"/> accepts.</summary>
    public List<(string Id, string ProtocolType, string State)> List(Func<string, bool> owns)
    {
        lock (_gate) return _groups.Values.Where(g => owns(g.Id)).Select(g => (g.Id, g.ProtocolType, g.State)).ToList();
    }

    /// <summary>Runs <paramref name="read"/> on a group under the coordinator's lock; null for an unknown group.</summary>
    public T Read<T>(string groupId, Func<Group?, T> read)
    {
        lock (_gate) return read(Get(groupId, create: false));
    }

    public short Delete(string groupId)
    {
        lock (_gate)
        {
            var group = Get(groupId, create: false);
            if (group is null) return Errors.GroupIdNotFound;
            if (group.Members.Count > 0) return Errors.NonEmptyGroup;
            _groups.Remove(groupId);
            return Errors.None;
        }
    }

    private Group? Get(string id, bool create)
    {
        if (!_groups.TryGetValue(id, out var group) && create) _groups[id] = group = new Group(id);
        return group;
    }

    private static JoinResult Failed(short error, string memberId) => new(error, -1, "", "", memberId, []);

    /// <summary>Starts a rebalance: every member has to join again before the rebalance timeout.</summary>
    private static void Rebalance(Group group)
    {
        if (group.State == "PreparingRebalance") return;
        group.State = "PreparingRebalance";
        group.RebalanceDeadline = DateTimeOffset.UtcNow.AddMilliseconds(group.Members.Values.Max(m => m.RebalanceTimeoutMs));
        foreach (var member in group.Members.Values)
        {
            member.Syncing?.TrySetResult((Errors.RebalanceInProgress, []));
            member.Syncing = null;
        }
    }

    /// <summary>Once every member has joined (or, forced, without the ones that did not) starts the next generation.</summary>
    private static void CompleteJoin(Group group, bool force)
    {
        if (group.State != "PreparingRebalance" || !force && group.Members.Values.Any(m => m.Joining is null)) return;
        foreach (var late in group.Members.Values.Where(m => m.Joining is null).ToList()) group.Members.Remove(late.Id);
        group.Generation++;
        if (group.Members.Count == 0)
        {
            group.State = "Empty";
            return;
        }
        var members = group.Members.Values.ToList();
        if (!group.Members.ContainsKey(group.Leader)) group.Leader = members[0].Id;
        // The protocol is the leader's first choice that every member supports. Kafka instead lets
        // each member vote for its first supported choice and takes the most voted.
        group.Protocol = group.Members[group.Leader].Protocols.Select(p => p.Name)
            .First(name => members.All(m => m.Protocols.Any(p => p.Name == name)));
        foreach (var member in members) member.Metadata = member.Protocols.First(p => p.Name == group.Protocol).Metadata;
        group.State = "CompletingRebalance";
        foreach (var member in members)
        {
            member.Joining!.TrySetResult(new JoinResult(Errors.None, group.Generation, group.Protocol, group.Leader, member.Id,
                member.Id == group.Leader ? members : []));
            member.Joining = null;
        }
    }

    private static void Remove(Group group, IEnumerable<string> memberIds)
    {
        foreach (var id in memberIds)
        {
            group.Members.Remove(id, out var member);
            member?.Joining?.TrySetResult(Failed(Errors.UnknownMemberId, id));
            member?.Syncing?.TrySetResult((Errors.UnknownMemberId, []));
        }
        if (group.Members.Count == 0)
        {
            group.State = "Empty";
            group.Leader = "";
            return;
        }
        Rebalance(group);
        CompleteJoin(group, force: false);
    }

    /// <summary>Drops the members whose session ran out and ends the rebalances whose time ran out.</summary>
    private async Task SweepAsync()
    {
        while (true)
        {
            // Sessions and rebalance deadlines are checked only every 500 ms, so an expiry can
            // land up to that much later than a Kafka broker's timers.
            await Task.Delay(500).ConfigureAwait(false);
            lock (_gate)
            {
                var now = DateTimeOffset.UtcNow;
                foreach (var group in _groups.Values)
                {
                    var expired = group.Members.Values
                        .Where(m => m.Joining is null && m.LastSeen.AddMilliseconds(m.SessionTimeoutMs) < now).Select(m => m.Id).ToList();
                    if (expired.Count > 0) Remove(group, expired);
                    if (group.State == "PreparingRebalance" && group.RebalanceDeadline < now) CompleteJoin(group, force: true);
                }
            }
        }
    }
}
