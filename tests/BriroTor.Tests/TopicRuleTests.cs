/*
 * Checks the topic rules of the domain without any cluster: a spec that reports all its errors at
 * once, a free configuration text merged with the form's fields, replica assignments, and
 * partition increases. Each rule answers through a TryCreate pattern with an out value and an
 * error; on refusal the value is null.
 */
using BriroTor.Domain.Topics;

namespace BriroTor.Tests;

public sealed class TopicRuleTests
{
    /// <summary>
    /// Parsed once for the increase tests; if the name were refused, the initializer would throw
    /// and every test of the class would fail.
    /// </summary>
    private static readonly TopicName Orders = TopicName.TryParse("orders", out var name, out _) ? name : throw new InvalidOperationException();

    [Fact]
    public void A_spec_reports_every_fault_at_once()
    {
        // Every value is out of bounds on its own, so five separate errors are expected rather
        // than just the first.
        var valid = TopicSpec.TryCreate("bad name!", 0, 4, 3, new TopicOptions { RetentionMs = 0, MinInSyncReplicas = 5 }, out var spec, out var errors);

        Assert.False(valid);
        Assert.Null(spec);
        // Compared as an ordered sequence, so the codes must come back in this order.
        Assert.Equal(
            ["garvotec.topics.name_invalid", "garvotec.topics.partitions_out_of_range", "garvotec.topics.replication_out_of_range",
             "garvotec.topics.retention_invalid", "garvotec.topics.min_insync_out_of_range"],
            errors.Select(error => error.Code));
    }

    [Fact]
    public void A_free_config_line_may_not_repeat_a_field_the_form_filled()
    {
        // The form sets RetentionMs and the free text sets retention.ms again, which gives exactly
        // one duplicate error.
        var repeated = TopicSpec.TryCreate("orders", 3, 1, 1, new TopicOptions { RetentionMs = 1000, OtherConfigs = "retention.ms=5" }, out _, out var errors);
        // Nothing is repeated here. The lines split on CRLF, the spaces around "=" are dropped
        // ("segment.ms = 10" gives segment.ms=10), and CompactAndDelete is written as
        // "compact,delete".
        var free = TopicSpec.TryCreate("orders", 3, 1, 1, new TopicOptions { Cleanup = CleanupPolicy.CompactAndDelete, OtherConfigs = "retention.ms=5\r\nsegment.ms = 10" }, out var spec, out _);

        Assert.False(repeated);
        Assert.Equal("garvotec.topics.config_duplicated", Assert.Single(errors).Code);
        Assert.True(free);
        Assert.Equal(new Dictionary<string, string> { ["cleanup.policy"] = "compact,delete", ["retention.ms"] = "5", ["segment.ms"] = "10" }, spec!.Configs);
    }

    /// <summary>
    /// Each row gives one refusal: no replicas, broker 1 given twice, and broker 9 not among the
    /// known brokers 1 to 3.
    /// </summary>
    [Theory]
    [InlineData(new int[0], "garvotec.topics.replicas_empty")]
    [InlineData(new[] { 1, 2, 1 }, "garvotec.topics.replica_duplicated")]
    [InlineData(new[] { 1, 9 }, "garvotec.topics.broker_unknown")]
    public void A_replica_assignment_is_refused_for_no_repeated_or_unknown_brokers(int[] replicas, string code)
    {
        Assert.False(ReplicaAssignment.TryCreate(0, replicas, 2, new HashSet<int> { 1, 2, 3 }, out var assignment, out var error));
        Assert.Null(assignment);
        Assert.Equal(code, error.Code);
    }

    [Fact]
    public void A_replica_assignment_says_whether_it_changes_the_factor()
    {
        // Two replicas where the factor is 2 keeps the factor, and the replica order given is kept
        // as it is.
        Assert.True(ReplicaAssignment.TryCreate(4, [3, 1], 2, new HashSet<int> { 1, 2, 3 }, out var same, out _));
        // Three replicas against a factor of 2 grows it, so ChangesFactor is true.
        Assert.True(ReplicaAssignment.TryCreate(4, [3, 1, 2], 2, new HashSet<int> { 1, 2, 3 }, out var grown, out _));

        Assert.Equal([3, 1], same.Replicas);
        Assert.False(same.ChangesFactor);
        Assert.True(grown.ChangesFactor);
    }

    [Fact]
    public void Partitions_only_increase_and_never_past_the_maximum()
    {
        // Going from 3 to 3 partitions is not an increase.
        Assert.False(PartitionIncrease.TryCreate(Orders, 3, 3, out _, out var notIncreased));
        // One past the maximum is refused with the same code the spec uses for partitions out of
        // range.
        Assert.False(PartitionIncrease.TryCreate(Orders, 3, TopicSpec.MaximumPartitions + 1, out _, out var tooMany));
        // From 3 to 6 is accepted, and Total holds the new count, not the number added.
        Assert.True(PartitionIncrease.TryCreate(Orders, 3, 6, out var increase, out _));

        Assert.Equal("garvotec.topics.partitions_not_increased", notIncreased.Code);
        Assert.Equal("garvotec.topics.partitions_out_of_range", tooMany.Code);
        Assert.Equal(6, increase.Total);
    }
}
