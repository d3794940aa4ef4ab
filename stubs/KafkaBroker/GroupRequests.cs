// Stands in for a Kafka broker: the consumer-group requests, answered by the group's coordinator.
namespace KafkaBroker;

/// <summary>The requests of group members and of group administration.</summary>
internal static class GroupRequests
{
    public static void Register(Dictionary<ApiKey, Handler> handlers)
    {
        handlers[ApiKey.ListGroups] = r => Task.FromResult<byte[]?>(ListGroups(r));
        handlers[ApiKey.DescribeGroups] = r => Task.FromResult<byte[]?>(DescribeGroups(r));
        handlers[ApiKey.DeleteGroups] = r => Task.FromResult<byte[]?>(DeleteGroups(r));
        handlers[ApiKey.OffsetFetch] = r => Task.FromResult<byte[]?>(OffsetFetch(r));
        handlers[ApiKey.OffsetCommit] = r => Task.FromResult<byte[]?>(OffsetCommit(r));
        handlers[ApiKey.JoinGroup] = JoinGroupAsync;
        handlers[ApiKey.SyncGroup] = SyncGroupAsync;
        handlers[ApiKey.Heartbeat] = r => Task.FromResult<byte[]?>(Heartbeat(r));
        handlers[ApiKey.LeaveGroup] = r => Task.FromResult<byte[]?>(LeaveGroup(r));
    }

    private static bool Coordinates(Request r, string groupId) => r.Cluster.CoordinatorOf(groupId) == r.BrokerId;

    private static KafkaWriter Throttle(Request r, short from = 1) => r.Version >= from ? r.Answer().Int32(0) : r.Answer();

    /// <summary>Each broker lists the groups it coordinates, from v4 filtered by state.</summary>
    private static byte[] ListGroups(Request r)
    {
        var states = r.Version >= 4 ? r.Body.Strings() : [];
        var groups = r.Cluster.Groups.List(id => Coordinates(r, id))
            .Where(g => states.Count == 0 || states.Contains(g.State, StringComparer.OrdinalIgnoreCase)).ToList();
        return Throttle(r).Int16(Errors.None).Array(groups, (w, g) =>
        {
            w.String(g.Id).String(g.ProtocolType);
            if (r.Version >= 4) w.String(g.State);
        }).Tags().ToArray();
    }

    private static byte[] DescribeGroups(Request r)
    {
        var b = r.Body;
        var ids = b.Strings();
        var operations = r.Version >= 3 && b.Bool();
        return Throttle(r).Array(ids, (w, id) => r.Cluster.Groups.Read(id, group =>
        {
            w.Int16(Coordinates(r, id) ? Errors.None : Errors.NotCoordinator).String(id).String(group?.State ?? "Dead")
                .String(group?.ProtocolType ?? "").String(group?.State is "Stable" or "CompletingRebalance" ? group.Protocol : "");
            w.Array(group?.Members.Values.ToList() ?? [], (w, m) =>
            {
                w.String(m.Id);
                if (r.Version >= 4) w.String(m.InstanceId);
                w.String(m.ClientId).String("/127.0.0.1").Bytes(m.Metadata).Bytes(m.Assignment);
            });
            if (r.Version >= 3) w.Int32(operations ? ClusterRequests.GroupOperations : ClusterRequests.NotAsked);
            return w;
        })).ToArray();
    }

    private static byte[] DeleteGroups(Request r)
    {
        var ids = r.Body.Strings();
        return r.Answer().Int32(0).Array(ids, (w, id) =>
            w.String(id).Int16(Coordinates(r, id) ? r.Cluster.Groups.Delete(id) : Errors.NotCoordinator)).ToArray();
    }

    private static byte[] OffsetFetch(Request r)
    {
        var b = r.Body;
        var id = b.String();
        var topics = b.NullableArray(t => (t.String(), t.Int32s()));
        var coordinates = Coordinates(r, id);
        var offsets = coordinates ? r.Cluster.Groups.Committed(id, topics) : [];
        var w = Throttle(r, 3);
        w.Array(offsets.GroupBy(o => o.Topic).ToList(), (w, t) => w.String(t.Key).Array(t.ToList(), (w, o) =>
        {
            w.Int32(o.Partition).Int64(o.Offset);
            if (r.Version >= 5) w.Int32(-1);
            w.String(o.Metadata).Int16(Errors.None);
        }));
        if (r.Version >= 2) w.Int16(coordinates ? Errors.None : Errors.NotCoordinator);
        return w.ToArray();
    }

    private static byte[] OffsetCommit(Request r)
    {
        var b = r.Body;
        var id = b.String();
        var generation = b.Int32();
        var member = b.String();
        if (r.Version >= 7) b.NullableString();
        // The retention time of v2 to v4 is read and dropped. A Kafka broker keeps those offsets
        // for that long.
        if (r.Version is >= 2 and <= 4) b.Int64();
        var topics = b.Array(t => (Name: t.String(), Partitions: t.Array(p =>
        {
            var index = p.Int32();
            var offset = p.Int64();
            // The committed leader epoch is read and dropped, and OffsetFetch answers -1 for it.
            if (r.Version >= 6) p.Int32();
            return (Index: index, Offset: offset, Metadata: p.NullableString());
        })));
        var error = !Coordinates(r, id) ? Errors.NotCoordinator
            : r.Cluster.Groups.Commit(id, generation, member, topics.SelectMany(t => t.Partitions.Select(p => (t.Name, p.Index, p.Offset, p.Metadata))));
        // The same error goes to every partition, whereas Kafka can reject single partitions, for
        // instance when their metadata is too large.
        return Throttle(r, 3).Array(topics, (w, t) => w.String(t.Name).Array(t.Partitions, (w, p) => w.Int32(p.Index).Int16(error))).ToArray();
    }

    private static async Task<byte[]?> JoinGroupAsync(Request r)
    {
        var b = r.Body;
        var id = b.String();
        var session = b.Int32();
        var rebalance = r.Version >= 1 ? b.Int32() : session;
        var member = b.String();
        var instance = r.Version >= 5 ? b.NullableString() : null;
        var type = b.String();
        var protocols = b.Array(p => (p.String(), p.Bytes()));
        var joined = Coordinates(r, id)
            ? await r.Cluster.Groups.Join(id, member, instance, r.Connection.ClientId ?? "", session, rebalance, type, protocols).ConfigureAwait(false)
            : new JoinResult(Errors.NotCoordinator, -1, "", "", member, []);
        return Throttle(r, 2).Int16(joined.Error).Int32(joined.Generation).String(joined.Protocol).String(joined.Leader).String(joined.MemberId)
            .Array(joined.Members, (w, m) =>
            {
                w.String(m.Id);
                if (r.Version >= 5) w.String(m.InstanceId);
                w.Bytes(m.Metadata);
            }).ToArray();
    }

    private static async Task<byte[]?> SyncGroupAsync(Request r)
    {
        var b = r.Body;
        var id = b.String();
        var generation = b.Int32();
        var member = b.String();
        if (r.Version >= 3) b.NullableString();
        var assignments = b.Array(a => (a.String(), a.Bytes()));
        var (error, assignment) = Coordinates(r, id)
            ? await r.Cluster.Groups.Sync(id, generation, member, assignments).ConfigureAwait(false)
            : (Errors.NotCoordinator, []);
        return Throttle(r).Int16(error).Bytes(assignment).ToArray();
    }

    private static byte[] Heartbeat(Request r)
    {
        var b = r.Body;
        var id = b.String();
        var generation = b.Int32();
        var member = b.String();
        return Throttle(r).Int16(Coordinates(r, id) ? r.Cluster.Groups.Heartbeat(id, generation, member) : Errors.NotCoordinator).ToArray();
    }

    private static byte[] LeaveGroup(Request r)
    {
        var b = r.Body;
        var id = b.String();
        var members = r.Version >= 3 ? b.Array(m => (Id: m.String(), Instance: m.NullableString())) : [(b.String(), null)];
        var coordinates = Coordinates(r, id);
        // Members leave by member id only. The instance id is echoed back but not used to find a
        // static member, as Kafka does.
        var results = members.Select(m => (m.Id, m.Instance, Error: coordinates ? r.Cluster.Groups.Leave(id, m.Id) : Errors.NotCoordinator)).ToList();
        var w = Throttle(r);
        if (r.Version < 3) return w.Int16(results[0].Error).ToArray();
        return w.Int16(coordinates ? Errors.None : Errors.NotCoordinator)
            .Array(results, (w, m) => w.String(m.Id).String(m.Instance).Int16(m.Error)).ToArray();
    }
}
