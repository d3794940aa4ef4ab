using BriroTor.Contracts.Clusters;

namespace BriroTor.Contracts.Topics;

/// <summary>What happened when asked to alter a topic's config.</summary>
public sealed record AlterTopicConfigAnswer
{
    /// <summary>Got the config it was asked to alter, in full.</summary>
    public static AlterTopicConfigAnswer Done() => new() { IsAltered = true };

    /// <summary>
    /// Was not asked, because what it was asked to put is not right by its own rules.
    /// </summary>
    public static AlterTopicConfigAnswer Invalid(TopicRefusal refused)
    {
        // Without this, a null reason gives an answer with IsAltered false and nothing saying why.
        ArgumentNullException.ThrowIfNull(refused);
        return new() { Refused = refused };
    }

    /// <summary>Could not be asked, as the cluster refused.</summary>
    public static AlterTopicConfigAnswer RefusedBy(ClusterRefusal refusal)
    {
        // Same rule for the cluster's refusal.
        ArgumentNullException.ThrowIfNull(refusal);
        // IsAltered stays false here and in Invalid; only Done sets it, so it alone marks success.
        return new() { Refusal = refusal };
    }

    /// <summary>Whether it got the config it was asked to alter.</summary>
    public bool IsAltered { get; init; }

    /// <summary>Why it was not asked, when what it was asked to put was not right by its own rules.</summary>
    public TopicRefusal? Refused { get; init; }

    /// <summary>
    /// Why it could not be asked at all. <see langword="null"/> whenever it <em>is</em>
    /// reached, no matter what it answered with.
    /// </summary>
    public ClusterRefusal? Refusal { get; init; }
}
