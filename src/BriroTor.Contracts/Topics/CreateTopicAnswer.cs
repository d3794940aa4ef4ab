using BriroTor.Contracts.Clusters;

namespace BriroTor.Contracts.Topics;

/// <summary>What happened when asked for an empty new topic.</summary>
public sealed record CreateTopicAnswer
{
    /// <summary>It exists now, with the name it was picked for.</summary>
    public static CreateTopicAnswer Done(string name)
    {
        // An empty name is refused too, since IsCreated only checks Created for null and would
        // report success with no name.
        ArgumentException.ThrowIfNullOrEmpty(name);
        return new() { Created = name };
    }

    /// <summary>
    /// Not even asked, because what it was asked to make is not right by its own rules. Every
    /// reason it came back wrong.
    /// </summary>
    public static CreateTopicAnswer Invalid(IReadOnlyList<TopicRefusal> refusals)
    {
        ArgumentNullException.ThrowIfNull(refusals);
        // An empty list would leave Refusals empty while Created and Refusal stay null, an answer
        // with no outcome.
        if (refusals.Count == 0)
        {
            throw new ArgumentException(
                "A refused topic is refused for at least one reason.",
                nameof(refusals));
        }

        return new() { Refusals = refusals };
    }

    /// <summary>Could not be asked, as the cluster refused.</summary>
    public static CreateTopicAnswer Refused(ClusterRefusal refusal)
    {
        ArgumentNullException.ThrowIfNull(refusal);
        // Refusals keeps its empty default here, as its summary requires.
        return new() { Refusal = refusal };
    }

    /// <summary>Whether an answer of <see cref="Done"/>.</summary>
    public bool IsCreated => Created is not null;

    /// <summary>Exactly what it got: a name, iff <see cref="Done"/>.</summary>
    public string? Created { get; init; }

    /// <summary>
    /// Why it was not even asked, by its own rules. Empty whenever
    /// <see cref="Created"/> or <see cref="Refusal"/> is not.
    /// </summary>
    public IReadOnlyList<TopicRefusal> Refusals { get; init; } = [];

    /// <summary>Why it could not be asked at all. <see langword="null"/> otherwise.</summary>
    public ClusterRefusal? Refusal { get; init; }
}
