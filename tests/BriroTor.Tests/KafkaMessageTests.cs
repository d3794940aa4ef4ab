using BriroTor.Application.Groups;
using BriroTor.Application.Messages;
using BriroTor.Application.Topics;
using BriroTor.Contracts.Groups;
using BriroTor.Contracts.Messages;
using Confluent.Kafka;

namespace BriroTor.Tests;

public sealed class KafkaMessageTests(StandInCluster kafka) : IClassFixture<StandInCluster>
{
    /// <summary>
    /// Uses replication factor 1 and fails the calling test at once if the topic was not created.
    /// </summary>
    private async Task CreateAsync(string name, int partitions) =>
        Assert.True((await kafka.Dispatcher.SendAsync(new CreateTopic(kafka.Connection, name, partitions, 1))).IsCreated);

    [Fact]
    public async Task Messages_are_produced_then_read_from_earliest_latest_an_offset_and_a_timestamp_with_continuation_and_one_is_got()
    {
        await CreateAsync("events", 2);
        // 150 messages one second apart in partition 0, then one through the app in partition 1.
        var first = new DateTimeOffset(2026, 3, 1, 12, 0, 0, TimeSpan.Zero);
        // Writing straight to partition 0 lets each message carry a chosen timestamp and a
        // one-byte header holding its index.
        using (var producer = new ProducerBuilder<string, string>(new ProducerConfig { BootstrapServers = kafka.Servers("plaintext") }).Build())
        {
            for (var i = 0; i < 150; i++)
                producer.Produce(new TopicPartition("events", 0), new Message<string, string>
                {
                    Key = $"k{i}", Value = $"v{i}", Timestamp = new Timestamp(first.AddSeconds(i)), Headers = [new Header("n", [(byte)i])],
                });
            // Produce only queues; Flush waits for delivery so the reads below see all 150
            // messages.
            producer.Flush(TimeSpan.FromSeconds(10));
        }
        var produced = await kafka.Dispatcher.SendAsync(new ProduceMessage(kafka.Connection, "events", 2, 1, "key", "hello"));

        var earliest = await kafka.Dispatcher.QueryAsync(new ReadMessages(kafka.Connection, "events", 0, ReadFrom.Earliest, ""));
        var latest = await kafka.Dispatcher.QueryAsync(new ReadMessages(kafka.Connection, "events", null, ReadFrom.Latest, ""));
        var offset = await kafka.Dispatcher.QueryAsync(new ReadMessages(kafka.Connection, "events", 0, ReadFrom.Offset, "120"));
        // The app reads start times as local wall-clock text, so the moment 30 seconds after the
        // first message is converted to local time before formatting.
        var since = first.AddSeconds(30).ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        var timed = await kafka.Dispatcher.QueryAsync(new ReadMessages(kafka.Connection, "events", 0, ReadFrom.Timestamp, since));
        // Passing the previous page's continuation asks for the page after it: the 20 offsets
        // left, 130 to 149.
        var next = await kafka.Dispatcher.QueryAsync(new ReadMessages(kafka.Connection, "events", 0, ReadFrom.Timestamp, since, Continue: timed.Next));
        var got = await kafka.Dispatcher.QueryAsync(new GetMessage(kafka.Connection, "events", 0, 7));

        Assert.Equal((1, 0L), (produced.Produced!.Partition, produced.Produced.Offset));
        // A page holds 100 messages, so reading from the start stops at offset 99 and reports the
        // limit.
        Assert.Equal(Enumerable.Range(0, 100).Select(i => (long)i), earliest.Messages.Select(row => row.Offset));
        Assert.True(earliest.LimitReached);
        Assert.Contains(latest.Messages, row => row is { Partition: 1, Offset: 0 } && row.Value.Summary == "hello");
        Assert.Equal(149, latest.Messages.Where(row => row.Partition == 0).Max(row => row.Offset));
        Assert.Equal(Enumerable.Range(120, 30).Select(i => (long)i), offset.Messages.Select(row => row.Offset));
        Assert.Equal(Enumerable.Range(30, 100).Select(i => (long)i), timed.Messages.Select(row => row.Offset));
        Assert.Equal(first.AddSeconds(30), timed.Messages[0].Timestamp);
        Assert.Equal(2, next.Page);
        Assert.Equal(Enumerable.Range(130, 20).Select(i => (long)i), next.Messages.Select(row => row.Offset));
        Assert.Equal(("k7", "v7", "n"), (got.Message!.Key.Text, got.Message.Value.Text, got.Message.Headers.Single().Name));
    }

    [Fact]
    public async Task Consumer_groups_are_listed_described_with_their_lag_and_deleted_once_empty()
    {
        await CreateAsync("feed", 2);
        // Three messages go to partition 0 and one to partition 1, giving end offsets 3 and 1.
        foreach (var partition in new[] { 0, 0, 0, 1 })
            await kafka.Dispatcher.SendAsync(new ProduceMessage(kafka.Connection, "feed", 2, partition, "", "item"));
        // Auto-commit is off, so the group's committed offsets are only those set below.
        using var consumer = new ConsumerBuilder<Ignore, string>(new ConsumerConfig
        {
            BootstrapServers = kafka.Servers("plaintext"), GroupId = "readers", ClientId = "reader-1",
            AutoOffsetReset = AutoOffsetReset.Earliest, EnableAutoCommit = false,
        }).Build();
        consumer.Subscribe("feed");
        var read = consumer.Consume(TimeSpan.FromSeconds(20));
        // Committing offset 1 on each partition leaves lag 3 - 1 = 2 on partition 0 and 1 - 1 = 0
        // on partition 1, a total of 2.
        consumer.Commit([new TopicPartitionOffset("feed", 0, 1), new TopicPartitionOffset("feed", 1, 1)]);

        var listed = await kafka.Dispatcher.QueryAsync(new ListConsumerGroups(kafka.Connection));
        var described = await kafka.Dispatcher.QueryAsync(new DescribeConsumerGroup(kafka.Connection, "readers"));
        // The consumer is still a member here, so this delete must be refused.
        var busy = await kafka.Dispatcher.SendAsync(new DeleteConsumerGroup(kafka.Connection, "readers"));
        consumer.Close();
        // Close makes the consumer leave the group, so this delete succeeds and the next finds the
        // group already gone.
        var deleted = await kafka.Dispatcher.SendAsync(new DeleteConsumerGroup(kafka.Connection, "readers"));
        var again = await kafka.Dispatcher.SendAsync(new DeleteConsumerGroup(kafka.Connection, "readers"));

        Assert.NotNull(read);
        Assert.Contains(new ConsumerGroupSummaryView { Id = "readers", State = ConsumerGroupStateView.Stable }, listed.Groups!);
        Assert.Equal(ConsumerGroupStateView.Stable, described.Group!.State);
        var member = Assert.Single(described.Group.Members);
        Assert.Equal(("reader-1", 2), (member.ClientId, member.Partitions.Count));
        Assert.Equal([2L, 0L], described.Group.Partitions.OrderBy(lag => lag.Partition).Select(lag => lag.Lag ?? -1));
        Assert.Equal(2, described.Group.TotalLag);
        Assert.Equal(ConsumerGroupRefusalReason.HasMembers, busy.Refusal?.Reason);
        Assert.Equal((true, false), (deleted.IsDeleted, deleted.WasGone));
        Assert.True(again.WasGone);
    }
}
