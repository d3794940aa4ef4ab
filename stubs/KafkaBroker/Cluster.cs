// Stands in for a Kafka broker: the in-memory state of the three-broker cluster and the changes made to its topics.
using System.Text.RegularExpressions;

namespace KafkaBroker;

/// <summary>A partition: its replicas (the first the preferred leader), leader, in-sync replicas, log and any move.</summary>
internal sealed class Partition(int index, int[] replicas)
{
    public int Index { get; } = index;
    public int[] Replicas { get; set; } = replicas;
    public int Leader { get; set; } = replicas[0];
    public int[] Isr { get; set; } = replicas;
    public PartitionLog Log { get; } = new();
    public Reassignment? Moving { get; set; }
}

/// <summary>An ongoing reassignment: the replicas before, the ones asked for and when the added ones have caught up.</summary>
internal sealed record Reassignment(int[] Original, int[] Target, DateTimeOffset Completes)
{
    public int[] Replicas => Target.Concat(Original.Except(Target)).ToArray();
    public int[] Adding => Target.Except(Original).ToArray();
    public int[] Removing => Original.Except(Target).ToArray();
}

/// <summary>A topic, its partitions and its config overrides.</summary>
internal sealed class Topic(string name)
{
    public string Name { get; } = name;
    public Guid Id { get; } = Guid.NewGuid();
    public List<Partition> Partitions { get; } = [];
    public Dictionary<string, string> Overrides { get; } = new(StringComparer.Ordinal);
}

/// <summary>The cluster: brokers 1 to 3, one the controller; every change is made under <see cref="Gate"/>.</summary>
internal sealed partial class Cluster(BrokerOptions options)
{
    private long _producerIds = 1000;

    public object Gate { get; } = new();
    public int[] Brokers { get; } = [1, 2, 3];
    public BrokerOptions Options { get; } = options;
    public string Id { get; } = options.ClusterId;
    public Dictionary<string, Topic> Topics { get; } = new(StringComparer.Ordinal);
    public GroupCoordinator Groups { get; } = new();

    public long NextProducerId() => Interlocked.Increment(ref _producerIds);

    /// <summary>The broker that coordinates a group: fixed by the group id.</summary>
    public int CoordinatorOf(string key)
    {
        // Real Kafka picks the leader of the __consumer_offsets partition chosen by the group id's
        // hashCode; this stub hashes the id straight onto one of the three brokers.
        uint hash = 2166136261;
        foreach (var c in key) hash = (hash ^ c) * 16777619;
        return Brokers[(int)(hash % (uint)Brokers.Length)];
    }

    public Partition? Find(string topic, int partition) =>
        Topics.TryGetValue(topic, out var t) && partition >= 0 && partition < t.Partitions.Count ? t.Partitions[partition] : null;

    /// <summary>Completes the reassignments whose time has come: the partition ends on its target replicas.</summary>
    public void Settle()
    {
        var now = DateTimeOffset.UtcNow;
        foreach (var partition in Topics.Values.SelectMany(t => t.Partitions).Where(p => p.Moving is { } m && m.Completes <= now))
        {
            partition.Replicas = partition.Moving!.Target;
            partition.Isr = partition.Replicas;
            if (!partition.Replicas.Contains(partition.Leader)) partition.Leader = partition.Replicas[0];
            partition.Moving = null;
        }
    }

    public (short Error, string? Message) CreateTopic(
        string name, int partitions, short replicationFactor, IReadOnlyList<(int Partition, List<int> Brokers)> assignments,
        IReadOnlyList<(string Name, string? Value)> configs, bool validateOnly)
    {
        if (name.Length is 0 or > 249 || name is "." or ".." || !LegalName().IsMatch(name))
            return (Errors.InvalidTopic, $"Topic name \"{name}\" is illegal.");
        if (Topics.ContainsKey(name)) return (Errors.TopicAlreadyExists, $"Topic '{name}' already exists.");
        int[][] replicas;
        if (assignments.Count > 0)
        {
            replicas = assignments.OrderBy(a => a.Partition).Select(a => a.Brokers.ToArray()).ToArray();
            if (replicas.Any(r => r.Length == 0 || r.Distinct().Count() != r.Length || r.Any(b => !Brokers.Contains(b))))
                return (Errors.InvalidReplicaAssignment, "The replica assignment names unknown or repeated brokers.");
        }
        else
        {
            var count = partitions == -1 ? 1 : partitions;
            // A replication factor of -1 gives all three brokers here, whereas a Kafka broker uses
            // its default.replication.factor, which is 1 unless configured.
            var factor = replicationFactor == -1 ? Brokers.Length : replicationFactor;
            if (count <= 0) return (Errors.InvalidPartitions, "Number of partitions must be larger than 0.");
            if (factor <= 0 || factor > Brokers.Length)
                return (Errors.InvalidReplicationFactor, $"Replication factor: {factor} larger than available brokers: {Brokers.Length}.");
            replicas = Enumerable.Range(0, count).Select(p => Place(p, factor)).ToArray();
        }
        var overrides = new Dictionary<string, string>(StringComparer.Ordinal);
        foreach (var (key, value) in configs)
        {
            if (TopicConfigs.Check(key, value) is { } problem) return (Errors.InvalidConfig, problem);
            overrides[key] = value!;
        }
        if (validateOnly) return (Errors.None, null);
        var topic = new Topic(name);
        topic.Partitions.AddRange(replicas.Select((r, i) => new Partition(i, r)));
        foreach (var (key, value) in overrides) topic.Overrides[key] = value;
        Topics[name] = topic;
        return (Errors.None, null);
    }

    public (short Error, string? Message) AddPartitions(string name, int count, List<List<int>>? assignments, bool validateOnly)
    {
        if (!Topics.TryGetValue(name, out var topic)) return (Errors.UnknownTopicOrPartition, $"Topic '{name}' does not exist.");
        var current = topic.Partitions.Count;
        if (count <= current)
            return (Errors.InvalidPartitions, $"Topic currently has {current} partitions, which is higher than the requested {count}.");
        var factor = topic.Partitions[0].Replicas.Length;
        var added = Enumerable.Range(current, count - current)
            .Select((p, i) => assignments is null ? Place(p, factor) : assignments[i].ToArray()).ToArray();
        if (assignments is not null && (assignments.Count != count - current || added.Any(r => r.Any(b => !Brokers.Contains(b)))))
            return (Errors.InvalidReplicaAssignment, "The replica assignment does not fit the new partitions.");
        if (!validateOnly) topic.Partitions.AddRange(added.Select((r, i) => new Partition(current + i, r)));
        return (Errors.None, null);
    }

    /// <summary>Moves leadership to the first replica (preferred) or, unclean, to any live replica: here the first too.</summary>
    public (short Error, string? Message) Elect(string topic, int index)
    {
        if (Find(topic, index) is not { } partition) return (Errors.UnknownTopicOrPartition, null);
        var preferred = partition.Replicas[0];
        if (partition.Leader == preferred) return (Errors.ElectionNotNeeded, "Leader election not needed for topic partition.");
        // This stub never checks that the preferred replica is in the ISR, while a Kafka broker
        // refuses such a preferred election with PREFERRED_LEADER_NOT_AVAILABLE.
        partition.Leader = preferred;
        return (Errors.None, null);
    }

    /// <summary>Starts moving a partition to <paramref name="target"/>, or cancels its move when null.</summary>
    public (short Error, string? Message) Reassign(string topic, int index, List<int>? target)
    {
        if (Find(topic, index) is not { } partition) return (Errors.UnknownTopicOrPartition, null);
        if (target is null)
        {
            if (partition.Moving is null) return (Errors.NoReassignmentInProgress, $"No ongoing reassignment for {topic}-{index}.");
            partition.Replicas = partition.Moving.Original;
            partition.Isr = partition.Replicas;
            partition.Moving = null;
            if (!partition.Replicas.Contains(partition.Leader)) partition.Leader = partition.Replicas[0];
            return (Errors.None, null);
        }
        if (target.Count == 0 || target.Distinct().Count() != target.Count || target.Any(b => !Brokers.Contains(b)))
            return (Errors.InvalidReplicaAssignment, "The replica assignment names unknown or repeated brokers.");
        var original = partition.Moving?.Original ?? partition.Replicas;
        // Replicas that are in sync already need no copying: a move that adds none completes at once.
        var copying = target.Except(original).Any();
        partition.Moving = new Reassignment(original, target.ToArray(), DateTimeOffset.UtcNow + (copying ? Options.ReassignmentTime : TimeSpan.Zero));
        partition.Replicas = partition.Moving.Replicas;
        partition.Isr = original;
        Settle();
        return (Errors.None, null);
    }

    /// <summary>Round-robin placement, the leaders spread over the brokers.</summary>
    private int[] Place(int partition, int factor) =>
        Enumerable.Range(0, factor).Select(r => Brokers[(partition + r) % Brokers.Length]).ToArray();

    [GeneratedRegex("^[a-zA-Z0-9._-]+$")]
    private static partial Regex LegalName();
}
