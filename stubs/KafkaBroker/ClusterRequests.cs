// Stands in for a Kafka broker: ApiVersions, Metadata, FindCoordinator, InitProducerId and DescribeLogDirs.
namespace KafkaBroker;

/// <summary>The requests that describe the cluster and its brokers.</summary>
internal static class ClusterRequests
{
    /// <summary>The operations a client may run, as the bits of the authorized-operations fields (all of them here).</summary>
    public const int TopicOperations = 1 << 3 | 1 << 4 | 1 << 5 | 1 << 6 | 1 << 7 | 1 << 8 | 1 << 10 | 1 << 11,
        ClusterOperations = 1 << 5 | 1 << 7 | 1 << 8 | 1 << 9 | 1 << 10 | 1 << 11 | 1 << 12,
        GroupOperations = 1 << 3 | 1 << 6 | 1 << 8,
        NotAsked = int.MinValue;

    public static void Register(Dictionary<ApiKey, Handler> handlers)
    {
        handlers[ApiKey.ApiVersions] = r => Task.FromResult<byte[]?>(Connection.ApiVersionsBody(Errors.None, r.Version));
        handlers[ApiKey.Metadata] = r => Task.FromResult<byte[]?>(Metadata(r));
        handlers[ApiKey.FindCoordinator] = r => Task.FromResult<byte[]?>(FindCoordinator(r));
        handlers[ApiKey.InitProducerId] = r => Task.FromResult<byte[]?>(InitProducerId(r));
        handlers[ApiKey.DescribeLogDirs] = r => Task.FromResult<byte[]?>(DescribeLogDirs(r));
    }

    private static byte[] Metadata(Request r)
    {
        var b = r.Body;
        var names = b.NullableArray(t => t.String());
        // The allow-auto-topic-creation flag is read and dropped, so an unknown topic always
        // answers UnknownTopicOrPartition here. A Kafka broker with auto.create.topics.enable set
        // creates the topic instead.
        if (r.Version >= 4) b.Bool();
        // When asked, authorized operations report every operation. There is no ACL check like the
        // one a Kafka broker makes.
        var (clusterOps, topicOps) = r.Version >= 8 ? (b.Bool(), b.Bool()) : (false, false);
        var w = r.Answer();
        if (r.Version >= 3) w.Int32(0);
        var ports = r.Connection.Listener.Ports;
        w.Array(r.Cluster.Brokers, (w, id) =>
        {
            w.Int32(id).String("127.0.0.1").Int32(ports[id]);
            w.String(null);
        });
        if (r.Version >= 2) w.String(r.Cluster.Id);
        w.Int32(r.Cluster.Options.Controller);
        lock (r.Cluster.Gate)
        {
            r.Cluster.Settle();
            var asked = names ?? r.Cluster.Topics.Keys.Order(StringComparer.Ordinal).ToList();
            w.Array(asked, (w, name) =>
            {
                var topic = r.Cluster.Topics.GetValueOrDefault(name);
                w.Int16(topic is null ? Errors.UnknownTopicOrPartition : Errors.None).String(name).Bool(false);
                w.Array(topic?.Partitions ?? [], (w, p) =>
                {
                    w.Int16(Errors.None).Int32(p.Index).Int32(p.Leader);
                    if (r.Version >= 7) w.Int32(-1);
                    w.Int32s(p.Replicas).Int32s(p.Isr);
                    if (r.Version >= 5) w.Int32s([]);
                });
                if (r.Version >= 8) w.Int32(topicOps ? TopicOperations : NotAsked);
            });
        }
        if (r.Version >= 8) w.Int32(clusterOps ? ClusterOperations : NotAsked);
        return w.ToArray();
    }

    private static byte[] FindCoordinator(Request r)
    {
        var key = r.Body.String();
        var coordinator = r.Cluster.CoordinatorOf(key);
        var w = r.Answer();
        if (r.Version >= 1) w.Int32(0);
        w.Int16(Errors.None);
        if (r.Version >= 1) w.String(null);
        return w.Int32(coordinator).String("127.0.0.1").Int32(r.Connection.Listener.Ports[coordinator]).ToArray();
    }

    /// <summary>
    /// The transactional id and timeout are not read, so every call gets a fresh producer id with
    /// epoch 0. Kafka would bump the epoch for a transactional id it already knows.
    /// </summary>
    private static byte[] InitProducerId(Request r) =>
        r.Answer().Int32(0).Int16(Errors.None).Int64(r.Cluster.NextProducerId()).Int16(0).ToArray();

    /// <summary>Each broker answers for its one log directory: the partitions it holds a replica of and their sizes.</summary>
    private static byte[] DescribeLogDirs(Request r)
    {
        var asked = r.Body.NullableArray(t =>
        {
            var entry = (Name: t.String(), Partitions: t.Int32s());
            t.Tags();
            return entry;
        });
        var w = r.Answer().Int32(0);
        if (r.Version >= 3) w.Int16(Errors.None);
        lock (r.Cluster.Gate)
        {
            r.Cluster.Settle();
            var held = r.Cluster.Topics.Values.Select(t => (Topic: t, Partitions: t.Partitions
                    .Where(p => p.Replicas.Contains(r.BrokerId))
                    .Where(p => asked is null || asked.Any(a => a.Name == t.Name && a.Partitions.Contains(p.Index))).ToList()))
                .Where(t => t.Partitions.Count > 0).ToList();
            var used = r.Cluster.Topics.Values.SelectMany(t => t.Partitions).Where(p => p.Replicas.Contains(r.BrokerId)).Sum(p => p.Log.Size);
            w.Array(new[] { 0 }, (w, _) =>
            {
                w.Int16(Errors.None).String($"/var/lib/kafka/data-{r.BrokerId}");
                w.Array(held, (w, t) => w.String(t.Topic.Name).Array(t.Partitions, (w, p) =>
                    w.Int32(p.Index).Int64(p.Log.Size).Int64(0).Bool(false)));
                if (r.Version >= 4) w.Int64(r.Cluster.Options.LogDirBytes).Int64(Math.Max(0, r.Cluster.Options.LogDirBytes - used));
            });
        }
        return w.Tags().ToArray();
    }
}
