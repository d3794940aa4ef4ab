using BriroTor.Contracts.Clusters;

namespace BriroTor.Contracts.Topics;

/// <summary>
/// What came back from asking the registry to elect the preferred replica of
/// some of a topic's partitions to lead.
/// </summary>
/// <remarks>
/// <para>
/// When the elections were not asked for at all -- the name was refused or
/// the cluster refused the operation -- the answer is not done and carries
/// no outcomes, but the reason, in <see cref="Refused"/> or
/// <see cref="Refusal"/>.
/// </para>
/// <para>
/// Otherwise the answer <em>is</em> done whatever the elections came to:
/// each partition addressed becomes one <see cref="ElectionOutcome"/>.
/// </para>
/// </remarks>
public sealed record ElectLeadersAnswer
{
    /// <summary>
    /// The answer when every partition addressed was asked about: one
    /// outcome per partition, in an order the registry chose.
    /// </summary>
    public static ElectLeadersAnswer Done(IReadOnlyList<ElectionOutcome> outcomes) =>
        new() { Outcomes = outcomes ?? throw new ArgumentNullException(nameof(outcomes)) };

    /// <summary>
    /// The answer when the name of the topic was itself refused.
    /// <see cref="Outcomes"/> is <see langword="null"/>;
    /// <see cref="IsDone"/> is <see langword="false"/>.
    /// </summary>
    public static ElectLeadersAnswer Invalid(TopicRefusal refused) =>
        new() { Refused = refused ?? throw new ArgumentNullException(nameof(refused)) };

    /// <summary>
    /// The answer when the cluster refused to let the elections be asked
    /// at all.
    /// </summary>
    public static ElectLeadersAnswer RefusedBy(ClusterRefusal refusal) =>
        new() { Refusal = refusal ?? throw new ArgumentNullException(nameof(refusal)) };

    /// <summary>
    /// <see langword="true"/> when the partitions were asked about, into
    /// <see cref="Outcomes"/>; <see langword="false"/> when the elections
    /// never happened at all.
    /// </summary>
    public bool IsDone => Outcomes is not null;

    /// <summary>
    /// One outcome per partition asked about; or <see langword="null"/>
    /// when the elections were not asked for at all.
    /// </summary>
    public IReadOnlyList<ElectionOutcome>? Outcomes { get; init; }

    /// <summary>
    /// Why the name of the topic was itself refused; or
    /// <see langword="null"/> when the refusal was the cluster's, or the
    /// topic was asked about.
    /// </summary>
    /// <seealso cref="Refusal"/>
    public TopicRefusal? Refused { get; init; }

    /// <summary>
    /// Why the cluster refused to let the elections be asked; or
    /// <see langword="null"/> when it did not.
    /// </summary>
    /// <seealso cref="Refused"/>
    public ClusterRefusal? Refusal { get; init; }

    /// <summary>
    /// How many partitions the preferred replica was elected leader of --
    /// zero when the partitions were not asked about at all, or when no
    /// outcome was an election.
    /// </summary>
    public int Elected =>
        Outcomes?.Count(outcome => outcome.State == ElectionOutcomeState.Elected) ?? 0;

    /// <summary>
    /// The outcomes whose election was refused, with why. Empty when
    /// <see cref="Outcomes"/> is <see langword="null"/> or no outcome was
    /// <see cref="ElectionOutcomeState.Refused"/>.
    /// </summary>
    public IReadOnlyList<ElectionOutcome> Refusals =>
        [.. Outcomes?.Where(outcome => outcome.State == ElectionOutcomeState.Refused) ?? []];
}
