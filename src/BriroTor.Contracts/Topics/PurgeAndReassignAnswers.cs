namespace BriroTor.Contracts.Topics;

using BriroTor.Contracts.Clusters;

/// <summary>The offset one partition's records are deleted up to.</summary>
public sealed record PurgeEnd
{
    public required int Partition { get; init; }
    public required long Offset { get; init; }
}

/// <summary>
/// How many visible records deleting one partition's verified range removed.
/// </summary>
/// <remarks>
/// The ANSWER, so its question shapes come back AS ANSWERS rather than the seam's
/// exceptions (<see cref="PurgeEnd"/>). Partition-granularity: a refusal NAMES its
/// partition, and partitions that COMPLETED before it are these.
/// </remarks>
public sealed record PurgeOutcome
{
    public required int Partition { get; init; }
    public required PurgeOutcomeState State { get; init; }

    /// <summary>The offset the records begin at now — Kafka's own low water mark for that partition.</summary>
    public long Start { get; init; }

    public long Deleted { get; init; }
    public string Detail { get; init; } = string.Empty;
}

/// <summary>What deleting a topic's visible records ended with, per partition.</summary>
/// <remarks>
/// A refusal is a labelled answer — <see cref="Refused"/> when the topic was
/// invalid (no <see cref="Outcomes"/>: nothing asked of the seam) and
/// <see cref="Refusal"/> when the seam could not answer.
/// </remarks>
public sealed record PurgeTopicAnswer
{
    /// <summary>What EACH partition ended with, in partition order; <see langword="null"/> when the partitions were never asked (<see cref="Refused"/> or <see cref="Refusal"/>).</summary>
    public IReadOnlyList<PurgeOutcome>? Outcomes { get; init; }

    /// <summary>
    /// Each factory below sets exactly one of Outcomes, Refused and Refusal, so a caller can branch
    /// on whichever is non-null.
    /// </summary>
    public TopicRefusal? Refused { get; init; }
    public ClusterRefusal? Refusal { get; init; }

    /// <summary>True when the partitions were asked and each one SAID its outcome — a declined one included (<see cref="Refusals"/>).</summary>
    public bool IsDone => Outcomes is not null;

    /// <summary>How many records the whole run removed, across every partition.</summary>
    public long Deleted => Outcomes?.Sum(outcome => outcome.Deleted) ?? 0;

    /// <summary>The partitions that did NOT complete (<see cref="PurgeOutcomeState.Refused"/>).</summary>
    public IReadOnlyList<PurgeOutcome> Refusals =>
        [.. Outcomes?.Where(outcome => outcome.State is PurgeOutcomeState.Refused) ?? []];

    /// <summary>
    /// IsDone is true here even when some outcomes are Refused, because those show under Refusals
    /// rather than failing the answer. An empty list still counts as done, with Deleted 0.
    /// </summary>
    public static PurgeTopicAnswer Done(IReadOnlyList<PurgeOutcome> outcomes)
    {
        // A null list would leave Outcomes null, which reads as partitions never asked.
        ArgumentNullException.ThrowIfNull(outcomes);
        return new() { Outcomes = outcomes };
    }

    public static PurgeTopicAnswer Invalid(TopicRefusal refused)
    {
        ArgumentNullException.ThrowIfNull(refused);
        return new() { Refused = refused };
    }

    public static PurgeTopicAnswer RefusedBy(ClusterRefusal refusal)
    {
        ArgumentNullException.ThrowIfNull(refusal);
        return new() { Refusal = refusal };
    }
}

/// <summary>What submitting a reassignment ended with: the per-partition refusals, or why it was not sent.</summary>
public sealed record ReassignAnswer
{
    /// <summary>
    /// This defaults to empty so the Invalid and RefusedBy answers report no refusals, and IsDone
    /// then turns on Refused and Refusal alone.
    /// </summary>
    public IReadOnlyList<PartitionRefusal> Refusals { get; init; } = [];
    public TopicRefusal? Refused { get; init; }
    public ClusterRefusal? Refusal { get; init; }

    /// <summary>True when the request was sent and NO partition refused.</summary>
    public bool IsDone => Refusals.Count is 0 && Refused is null && Refusal is null;

    /// <summary>
    /// Unlike PurgeTopicAnswer.Done, any partition refusal here makes IsDone false even though the
    /// request was sent. Only an empty list gives a done result.
    /// </summary>
    public static ReassignAnswer Done(IReadOnlyList<PartitionRefusal> refusals)
    {
        // A null list would make IsDone throw when it reads Refusals.Count.
        ArgumentNullException.ThrowIfNull(refusals);
        return new() { Refusals = refusals };
    }

    public static ReassignAnswer Invalid(TopicRefusal refused)
    {
        ArgumentNullException.ThrowIfNull(refused);
        return new() { Refused = refused };
    }

    public static ReassignAnswer RefusedBy(ClusterRefusal refusal)
    {
        ArgumentNullException.ThrowIfNull(refusal);
        return new() { Refusal = refusal };
    }
}
