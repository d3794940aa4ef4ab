using BriroTor.Application.Clusters;
using BriroTor.Application.Messages;
using BriroTor.Application.Topics;
using BriroTor.Contracts.Messages;
using BriroTor.Contracts.Topics;
using Confluent.Kafka;

namespace BriroTor.Tests;

public sealed class KafkaTopicTests(StandInCluster kafka) : IClassFixture<StandInCluster>
{
    private async Task CreateAsync(string name, int partitions, int replicationFactor) =>
        Assert.True((await kafka.Dispatcher.SendAsync(new CreateTopic(kafka.Connection, name, partitions, replicationFactor))).IsCreated);

    private async Task<IReadOnlyList<PartitionView>> PartitionsAsync(string topic) =>
        (await kafka.Dispatcher.QueryAsync(new DescribeTopicPartitions(kafka.Connection, topic))).Partitions;

    /// <summary>
    /// Single fails if the config is missing or appears twice under the name.
    /// </summary>
    private async Task<ConfigEntryView> ConfigAsync(string topic, string name) =>
        (await kafka.Dispatcher.QueryAsync(new DescribeTopicConfig(kafka.Connection, topic))).Entries.Single(entry => entry.Name == name);

    private async Task<IEnumerable<string>> TopicNamesAsync() =>
        (await kafka.Dispatcher.QueryAsync(new ListTopics(kafka.Connection))).Topics.Select(topic => topic.Name);

    [Fact]
    public async Task A_topic_is_created_with_its_configs_listed_refused_once_it_exists_and_deleted()
    {
        // OtherConfigs takes extra settings as name=value text; the check below sees
        // max.message.bytes come back as 2048.
        var create = new CreateTopic(kafka.Connection, "orders", 3, 2) { RetentionMs = 3_600_000, CleanupPolicy = TopicCleanup.Compact, OtherConfigs = "max.message.bytes=2048" };

        Assert.Equal("orders", (await kafka.Dispatcher.SendAsync(create)).Created);
        // Sending the same command again yields exactly one refusal, for the topic that now
        // exists.
        var again = await kafka.Dispatcher.SendAsync(create);
        var listed = (await kafka.Dispatcher.QueryAsync(new ListTopics(kafka.Connection))).Topics.Single(topic => topic.Name == "orders");
        var retention = await ConfigAsync("orders", "retention.ms");
        var cleanup = await ConfigAsync("orders", "cleanup.policy");
        var other = await ConfigAsync("orders", "max.message.bytes");
        var deleted = await kafka.Dispatcher.SendAsync(new DeleteTopic(kafka.Connection, "orders"));

        Assert.Equal(TopicRefusalReason.AlreadyExists, Assert.Single(again.Refusals).Reason);
        Assert.Equal(3, listed.Partitions);
        // Origin Topic shows the value was set on the topic itself rather than inherited from a
        // default.
        Assert.Equal(("3600000", ConfigEntryOrigin.Topic), (retention.Value, retention.Origin));
        Assert.Equal(("compact", "2048"), (cleanup.Value, other.Value));
        Assert.True(deleted.IsDeleted);
        Assert.DoesNotContain("orders", await TopicNamesAsync());
    }

    [Fact]
    public async Task Partitions_and_configs_are_described_a_config_is_altered_and_reset_and_partitions_are_added()
    {
        await CreateAsync("payments", 2, 3);

        var partitions = await PartitionsAsync("payments");
        var altered = await kafka.Dispatcher.SendAsync(new AlterTopicConfig(kafka.Connection, "payments", "retention.ms", "60000", Reset: false));
        var set = await ConfigAsync("payments", "retention.ms");
        // A reset sends no value; afterwards the entry's origin is no longer the topic, so the
        // override is gone.
        var reset = await kafka.Dispatcher.SendAsync(new AlterTopicConfig(kafka.Connection, "payments", "retention.ms", "", Reset: true));
        var defaulted = await ConfigAsync("payments", "retention.ms");
        // The number is the new total: from 2 partitions this adds two, numbered 2 and 3.
        var added = await kafka.Dispatcher.SendAsync(new AddPartitions(kafka.Connection, "payments", 4));

        Assert.All(partitions, partition =>
        {
            Assert.Equal(3, partition.Replicas.Count);
            // Right after creation each leader is its first listed replica, the preferred one.
            Assert.Equal(partition.Replicas[0], partition.Leader);
            Assert.True(partition.IsLeaderPreferred);
            Assert.False(partition.IsUnderReplicated);
        });
        Assert.True(altered.IsAltered);
        Assert.Equal(("60000", ConfigEntryOrigin.Topic), (set.Value, set.Origin));
        Assert.True(reset.IsAltered);
        Assert.NotEqual(ConfigEntryOrigin.Topic, defaulted.Origin);
        Assert.Equal(4, added.Partitions);
        Assert.Equal([0, 1, 2, 3], (await PartitionsAsync("payments")).Select(partition => partition.Number));
    }

    [Fact]
    public async Task Some_partitions_are_purged_then_the_whole_topic()
    {
        await CreateAsync("logs", 3, 1);
        // Two messages per partition give each an end offset of 2.
        foreach (var partition in new[] { 0, 1, 2, 0, 1, 2 })
            Assert.True((await kafka.Dispatcher.SendAsync(new ProduceMessage(kafka.Connection, "logs", 3, partition, "k", "v"))).IsProduced);
        // The end offsets are taken once, before any purge, and the same list serves both purges.
        var ends = (await PartitionsAsync("logs")).Select(partition => new PurgeEnd { Partition = partition.Number, Offset = partition.EndOffset }).ToList();

        // Purging the first two partitions to their ends removes 2 + 2 = 4 messages and moves
        // their start offsets to 2.
        var some = await kafka.Dispatcher.SendAsync(new PurgeTopic(kafka.Connection, "logs", ends.Take(2).ToList()));
        var afterSome = await PartitionsAsync("logs");
        // The first two partitions are already empty, so only the third loses its 2 messages.
        var all = await kafka.Dispatcher.SendAsync(new PurgeTopic(kafka.Connection, "logs", ends));

        Assert.Equal(4, some.Deleted);
        Assert.Equal([2L, 2L, 0L], afterSome.Select(partition => partition.StartOffset));
        Assert.Equal([0L, 0L, 2L], all.Outcomes!.Select(outcome => outcome.Deleted));
        Assert.All(await PartitionsAsync("logs"), partition => Assert.Equal((2L, 0L), (partition.StartOffset, partition.Messages)));
    }

    [Fact]
    public async Task A_renamed_topic_keeps_its_messages_and_their_headers()
    {
        await CreateAsync("clicks", 2, 1);
        // ProduceAsync waits for each delivery, and the producer is disposed before the copy
        // starts.
        using (var producer = new ProducerBuilder<string, string>(new ProducerConfig { BootstrapServers = kafka.Servers("plaintext") }).Build())
        {
            foreach (var partition in new[] { 0, 1, 1 })
                await producer.ProduceAsync(new TopicPartition("clicks", partition), new Message<string, string>
                {
                    Key = $"user-{partition}", Value = "click", Headers = [new Header("source", "web"u8.ToArray())],
                });
        }

        // The copy streams its progress; the last state reports the copy done and the source
        // deleted.
        var progress = await kafka.Dispatcher.Stream(new CopyTopic(kafka.Connection, "clicks", "clicks-v2", DeleteSource: true)).ToListAsync();
        // Offset 1 of partition 1 is the second message written there, so partitions and order are
        // kept.
        var copied = await kafka.Dispatcher.QueryAsync(new GetMessage(kafka.Connection, "clicks-v2", 1, 1));

        Assert.Equal(CopyState.Copied, progress[^1].State);
        Assert.True(progress[^1].SourceDeleted);
        Assert.DoesNotContain("clicks", await TopicNamesAsync());
        Assert.Equal([1L, 2L], (await PartitionsAsync("clicks-v2")).Select(partition => partition.Messages));
        Assert.Equal("user-1", copied.Message?.Key.Text);
        Assert.Equal(("source", "web"), (copied.Message!.Headers[0].Name, copied.Message.Headers[0].Value.Text));
    }

    [Fact]
    public async Task A_reassignment_is_planned_applied_listed_and_cancelled_and_preferred_leaders_are_elected()
    {
        // The second partition keeps its preferred leader, so electing every partition finds it needs none.
        await CreateAsync("moves", 2, 2);
        var brokers = (await kafka.Dispatcher.QueryAsync(new DescribeCluster(kafka.Connection))).Cluster!.Brokers;
        // Calling these replicas [a, b], the move makes them [b, c], where c is the one broker not
        // already holding partition 0.
        var current = (await PartitionsAsync("moves"))[0].Replicas;
        // The second replica leads the move to the third broker, so the first no longer is the preferred leader.
        var moved = new ReplicaDraft { Partition = 0, Current = current, Replicas = [current[1], brokers.Select(broker => broker.Id).Except(current).Single()] };

        var plan = await kafka.Dispatcher.QueryAsync(new PlanReassignment([moved], brokers, Spread: false));
        var applied = await kafka.Dispatcher.SendAsync(new ReassignReplicas(kafka.Connection, "moves", [moved]));
        var listed = await kafka.Dispatcher.QueryAsync(new ListReassignments(kafka.Connection, "moves"));
        // A preferred election on partition 0 during the move gives it a new leader, which is b
        // after the cancel below.
        var elected = await kafka.Dispatcher.SendAsync(new ElectLeaders(kafka.Connection, "moves", [0], ElectionKind.Preferred));
        // Cancelling restores [a, b] but leaves b leading, so the leader is no longer the
        // preferred one.
        var cancelled = await kafka.Dispatcher.SendAsync(new CancelReassignment(kafka.Connection, "moves", [0]));
        var afterCancel = (await PartitionsAsync("moves"))[0];
        // An empty list elects every partition: partition 0 returns to a, while partition 1
        // already has its preferred leader.
        var reelected = await kafka.Dispatcher.SendAsync(new ElectLeaders(kafka.Connection, "moves", [], ElectionKind.Preferred));

        Assert.True(plan.IsValid);
        Assert.True(applied.IsDone);
        var ongoing = Assert.Single(listed.Partitions).Reassignment;
        Assert.Equal([moved.Replicas[1]], ongoing.Adding);
        Assert.Equal([current[0]], ongoing.Removing);
        Assert.Equal(ElectionOutcomeState.Elected, Assert.Single(elected.Outcomes!).State);
        Assert.True(cancelled.IsDone);
        Assert.Empty((await kafka.Dispatcher.QueryAsync(new ListReassignments(kafka.Connection, "moves"))).Partitions);
        Assert.Equal(current, afterCancel.Replicas);
        Assert.Equal((current[1], false), (afterCancel.Leader, afterCancel.IsLeaderPreferred));
        Assert.Equal(1, reelected.Elected);
        Assert.Equal([ElectionOutcomeState.Elected, ElectionOutcomeState.AlreadyPreferred], reelected.Outcomes!.OrderBy(outcome => outcome.Partition).Select(outcome => outcome.State));
        Assert.Equal(current[0], (await PartitionsAsync("moves"))[0].Leader);
    }
}
