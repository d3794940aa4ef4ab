namespace BriroTor.Contracts.Groups;

/// <summary>
/// One consumer group described, or why it could not be. Exactly one of <see cref="Group"/> and
/// <see cref="Refusal"/> is set.
/// </summary>
public sealed record ConsumerGroupAnswer
{
    public ConsumerGroupDetailView? Group { get; init; }

    public ConsumerGroupRefusal? Refusal { get; init; }

    public static ConsumerGroupAnswer Described(ConsumerGroupDetailView group)
    {
        ArgumentNullException.ThrowIfNull(group);
        return new ConsumerGroupAnswer { Group = group };
    }

    public static ConsumerGroupAnswer Refused(ConsumerGroupRefusal refusal)
    {
        ArgumentNullException.ThrowIfNull(refusal);
        return new ConsumerGroupAnswer { Refusal = refusal };
    }
}
