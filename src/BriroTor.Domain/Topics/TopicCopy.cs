using System;
using System.Diagnostics.CodeAnalysis;

namespace BriroTor.Domain.Topics;

/// <summary>
/// A validated request to copy a topic's shape into a new name — because there is no native
/// broker RPC for it.
/// </summary>
///
/// <remarks>
/// <para>
/// Constructible only through <see cref="TryCreate"/>, so a value in hand is already known to
/// name a valid, non-internal source and a parseable, non-colliding target.
/// </para>
/// </remarks>
public sealed record TopicCopy
{
    private TopicCopy(TopicName source, TopicName target, bool deleteSource)
    {
        this.Source = source;
        this.Target = target;
        this.DeleteSource = deleteSource;
    }

    public TopicName Source { get; }
    public TopicName Target { get; }
    public bool DeleteSource { get; }

    public static bool TryCreate(
        TopicName source,
        string target,
        bool deleteSource,
        [NotNullWhen(true)] out TopicCopy? copy,
        [NotNullWhen(false)] out global::Jalronor.Sdk.Domain.Error? error)
    {
        ArgumentNullException.ThrowIfNull(source);

        // Assigned before any return so the out value is null on every failure path. Each branch
        // assigns error itself.
        copy = null;
        // Checked before the target is parsed, so an internal source reports Internal even when
        // the target is also invalid.
        if (source.IsInternal)
        {
            error = TopicErrors.Internal();
            return false;
        }

        if (!TopicName.TryParse(target, out TopicName targetName, out error))
        {
            return false;
        }

        // Exact equality is tested before CollidesWith, so the same name reports as already
        // existing, not as a collision.
        if (targetName == source)
        {
            error = TopicErrors.AlreadyExists("");
            return false;
        }

        if (targetName.CollidesWith(source))
        {
            error = TopicErrors.Collides(source);
            return false;
        }

        copy = new TopicCopy(source, targetName, deleteSource);
        return true;
    }
}
