// Stands in for a Kafka broker: the topic administration (create, delete, partitions, configs, elections, reassignments).
namespace KafkaBroker;

/// <summary>The requests that change topics, answered by any broker (as brokers forward them to the controller).</summary>
internal static class TopicRequests
{
    private const sbyte TopicResource = 2, BrokerResource = 4;

    public static void Register(Dictionary<ApiKey, Handler> handlers)
    {
        handlers[ApiKey.CreateTopics] = r => Locked(r, CreateTopics);
        handlers[ApiKey.DeleteTopics] = r => Locked(r, DeleteTopics);
        handlers[ApiKey.CreatePartitions] = r => Locked(r, CreatePartitions);
        handlers[ApiKey.DescribeConfigs] = r => Locked(r, DescribeConfigs);
        handlers[ApiKey.IncrementalAlterConfigs] = r => Locked(r, IncrementalAlterConfigs);
        handlers[ApiKey.ElectLeaders] = r => Locked(r, ElectLeaders);
        handlers[ApiKey.ListPartitionReassignments] = r => Locked(r, ListPartitionReassignments);
        handlers[ApiKey.AlterPartitionReassignments] = r => Locked(r, AlterPartitionReassignments);
    }

    private static Task<byte[]?> Locked(Request r, Func<Request, byte[]> answer)
    {
        lock (r.Cluster.Gate)
        {
            r.Cluster.Settle();
            return Task.FromResult<byte[]?>(answer(r));
        }
    }

    private static byte[] CreateTopics(Request r)
    {
        var b = r.Body;
        var topics = b.Array(t => (Name: t.String(), Partitions: t.Int32(), Factor: t.Int16(),
            Assignments: t.Array(a => (a.Int32(), a.Int32s())), Configs: t.Array(c => (c.String(), c.NullableString()))));
        // The timeout is read and ignored. The answer comes as soon as CreateTopic returns,
        // whereas a Kafka broker may wait up to that timeout for the creation to finish.
        b.Int32();
        var validateOnly = r.Version >= 1 && b.Bool();
        var w = r.Answer();
        if (r.Version >= 2) w.Int32(0);
        return w.Array(topics, (w, t) =>
        {
            var (error, message) = r.Cluster.CreateTopic(t.Name, t.Partitions, t.Factor, t.Assignments, t.Configs, validateOnly);
            w.String(t.Name).Int16(error);
            if (r.Version >= 1) w.String(message);
        }).ToArray();
    }

    private static byte[] DeleteTopics(Request r)
    {
        // Only the names are read, and each topic is removed at once. The request's timeout is
        // never used, unlike Kafka, which may wait up to it for the deletion.
        var names = r.Body.Strings();
        var w = r.Answer();
        if (r.Version >= 1) w.Int32(0);
        return w.Array(names, (w, name) =>
            w.String(name).Int16(r.Cluster.Topics.Remove(name) ? Errors.None : Errors.UnknownTopicOrPartition)).ToArray();
    }

    private static byte[] CreatePartitions(Request r)
    {
        var b = r.Body;
        var topics = b.Array(t => (Name: t.String(), Count: t.Int32(), Assignments: t.NullableArray(a => a.Int32s())));
        // The timeout is dropped here too.
        b.Int32();
        var validateOnly = b.Bool();
        return r.Answer().Int32(0).Array(topics, (w, t) =>
        {
            var (error, message) = r.Cluster.AddPartitions(t.Name, t.Count, t.Assignments, validateOnly);
            w.String(t.Name).Int16(error).String(message);
        }).ToArray();
    }

    private static byte[] DescribeConfigs(Request r)
    {
        var b = r.Body;
        var resources = b.Array(x => (Type: x.Int8(), Name: x.String(), Keys: x.NullableArray(k => k.String())));
        var synonyms = b.Bool();
        return r.Answer().Int32(0).Array(resources, (w, x) =>
        {
            IEnumerable<ConfigEntry>? entries = x.Type switch
            {
                TopicResource when r.Cluster.Topics.TryGetValue(x.Name, out var topic) => TopicConfigs.Of(topic),
                BrokerResource when int.TryParse(x.Name, out var id) && r.Cluster.Brokers.Contains(id) => TopicConfigs.OfBroker(id, r.Cluster),
                _ => null,
            };
            var error = entries is not null ? Errors.None : x.Type == TopicResource ? Errors.UnknownTopicOrPartition : Errors.InvalidRequest;
            w.Int16(error).String(entries is null ? $"No {(x.Type == TopicResource ? "topic" : "resource")} {x.Name}." : null)
                .Int8(x.Type).String(x.Name);
            w.Array((entries ?? []).Where(e => x.Keys is null || x.Keys.Contains(e.Name)).ToList(), (w, e) =>
            {
                w.String(e.Name).String(e.Value).Bool(e.ReadOnly).Int8(e.Source).Bool(e.Sensitive);
                var chain = new List<(string? Value, sbyte Source)> { (e.Value, e.Source) };
                // Kafka names a topic config's broker-level synonyms by the broker's own keys,
                // such as log.retention.ms for retention.ms. This stub repeats the topic key with
                // its default.
                if (e.Source == TopicConfigs.DynamicTopic) chain.Add((TopicConfigs.Defaults[e.Name], TopicConfigs.Default));
                w.Array(synonyms ? chain : [], (w, s) => w.String(e.Name).String(s.Value).Int8(s.Source));
            });
        }).ToArray();
    }

    /// <summary>Applies each resource's operations all or none; only topic configs may change.</summary>
    private static byte[] IncrementalAlterConfigs(Request r)
    {
        var b = r.Body;
        var resources = b.Array(x => (Type: x.Int8(), Name: x.String(),
            Configs: x.Array(c => (Name: c.String(), Operation: c.Int8(), Value: c.NullableString()))));
        var validateOnly = b.Bool();
        return r.Answer().Int32(0).Array(resources, (w, x) =>
        {
            string? problem;
            short error = Errors.InvalidConfig;
            // Kafka also lets IncrementalAlterConfigs change a broker's dynamic configs, while
            // this stub refuses every resource but a topic.
            if (x.Type != TopicResource) (error, problem) = (Errors.InvalidRequest, "Only topic configs can be altered here.");
            else if (!r.Cluster.Topics.TryGetValue(x.Name, out var topic)) (error, problem) = (Errors.UnknownTopicOrPartition, $"Topic {x.Name} does not exist.");
            else
            {
                var altered = new Dictionary<string, string>(topic.Overrides, StringComparer.Ordinal);
                problem = x.Configs.Select(c => TopicConfigs.Alter(altered, c.Name, c.Operation, c.Value)).FirstOrDefault(p => p is not null);
                if (problem is null && !validateOnly)
                {
                    topic.Overrides.Clear();
                    foreach (var (key, value) in altered) topic.Overrides[key] = value;
                }
            }
            w.Int16(problem is null ? Errors.None : error).String(problem).Int8(x.Type).String(x.Name);
        }).ToArray();
    }

    private static byte[] ElectLeaders(Request r)
    {
        var b = r.Body;
        var type = r.Version >= 1 ? b.Int8() : (sbyte)0;
        var asked = b.NullableArray(t => (Topic: t.String(), Partitions: t.Int32s()));
        var all = asked is null;
        asked ??= r.Cluster.Topics.Values.Select(t => (t.Name, t.Partitions.Where(p => p.Leader != p.Replicas[0]).Select(p => p.Index).ToList()))
            .Where(t => t.Item2.Count > 0).ToList();
        var w = r.Answer().Int32(0);
        if (r.Version >= 1) w.Int16(Errors.None);
        return w.Array(asked, (w, t) => w.String(t.Topic).Array(t.Partitions, (w, index) =>
        {
            // Every replica is alive here, so an unclean election is never needed.
            var (error, message) = type == 0 ? r.Cluster.Elect(t.Topic, index)
                : r.Cluster.Find(t.Topic, index) is null ? (Errors.UnknownTopicOrPartition, null)
                : (Errors.ElectionNotNeeded, "Leader election not needed for topic partition.");
            w.Int32(index).Int16(all && error == Errors.ElectionNotNeeded ? Errors.None : error).String(message);
        })).ToArray();
    }

    private static byte[] ListPartitionReassignments(Request r)
    {
        var b = r.Body;
        // The timeout is read and ignored.
        b.Int32();
        var asked = b.NullableArray(t =>
        {
            var entry = (Name: t.String(), Partitions: t.Int32s());
            t.Tags();
            return entry;
        });
        var moving = r.Cluster.Topics.Values
            .Select(t => (Topic: t.Name, Partitions: t.Partitions.Where(p => p.Moving is not null
                && (asked is null || asked.Any(a => a.Name == t.Name && a.Partitions.Contains(p.Index)))).ToList()))
            .Where(t => t.Partitions.Count > 0).ToList();
        return r.Answer().Int32(0).Int16(Errors.None).String(null)
            .Array(moving, (w, t) => w.String(t.Topic).Array(t.Partitions, (w, p) =>
                w.Int32(p.Index).Int32s(p.Moving!.Replicas).Int32s(p.Moving.Adding).Int32s(p.Moving.Removing)))
            .Tags().ToArray();
    }

    private static byte[] AlterPartitionReassignments(Request r)
    {
        var b = r.Body;
        // The timeout is read and ignored.
        b.Int32();
        var topics = b.Array(t =>
        {
            var entry = (Name: t.String(), Partitions: t.Array(p =>
            {
                var change = (Index: p.Int32(), Replicas: p.NullableArray(x => x.Int32()));
                p.Tags();
                return change;
            }));
            t.Tags();
            return entry;
        });
        return r.Answer().Int32(0).Int16(Errors.None).String(null)
            .Array(topics, (w, t) => w.String(t.Name).Array(t.Partitions, (w, p) =>
            {
                var (error, message) = r.Cluster.Reassign(t.Name, p.Index, p.Replicas);
                w.Int32(p.Index).Int16(error).String(message);
            }))
            .Tags().ToArray();
    }
}
