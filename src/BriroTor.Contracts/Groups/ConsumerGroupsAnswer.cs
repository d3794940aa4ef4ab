namespace BriroTor.Contracts.Groups;

/// <summary>
/// The cluster's consumer groups, or why they could not be listed. Exactly one of
/// <see cref="Groups"/> and <see cref="Refusal"/> is set.
/// </summary>
public sealed record ConsumerGroupsAnswer
{
    public IReadOnlyList<ConsumerGroupSummaryView>? Groups { get; init; }

    public ConsumerGroupRefusal? Refusal { get; init; }

    public static ConsumerGroupsAnswer Listed(IReadOnlyList<ConsumerGroupSummaryView> groups)
    {
        ArgumentNullException.ThrowIfNull(groups);
        return new ConsumerGroupsAnswer { Groups = groups };
    }

    public static ConsumerGroupsAnswer Refused(ConsumerGroupRefusal refusal)
    {
        ArgumentNullException.ThrowIfNull(refusal);
        return new ConsumerGroupsAnswer { Refusal = refusal };
    }
}
