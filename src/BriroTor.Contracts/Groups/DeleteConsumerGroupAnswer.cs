using System.Diagnostics.CodeAnalysis;

namespace BriroTor.Contracts.Groups;

/// <summary>
/// The answer to DeleteConsumerGroupAsync. A named,
/// non-throwing contract member like <see cref="RestartConnectorTaskAnswer"/>:
/// the broker's DeleteGroups answers under a per-group quorum, so a delete can
/// be refused, or find the group already gone, without any caller-test failure.
/// Exactly one shape per call: <see cref="IsDeleted"/> + <see cref="WasGone"/>
/// for a group the cluster dropped (or had already dropped), or
/// <see cref="Refusal"/> carrying the broker's REASON.
/// </summary>
public sealed record DeleteConsumerGroupAnswer
{
    /// <summary>
    /// The group was deleted by THIS call, or an earlier or concurrent delete
    /// had already removed it. Kafka's DeleteGroups answers
    /// GROUP_ID_NOT_FOUND for the latter, which is the same outcome — the group
    /// is gone — and both shapes of caller (a human clicking after a teammate,
    /// or a retriable path running twice) should not have to
    /// distinguish them. Populated together with <see cref="WasGone"/> on no
    /// other outcome.
    /// </summary>
    public bool IsDeleted { get; init; }

    /// <summary>
    /// True iff <see cref="IsDeleted"/> and the delete found the group already
    /// gone (broker error GROUP_ID_NOT_FOUND) rather than removing it just now
    /// — the caller-side reconcile for "someone else deleted it while I had
    /// the dialog open."
    /// </summary>
    public bool WasGone { get; init; }

    /// <summary>
    /// The broker's refusal, verbatim in REASON: a group with active members
    /// cannot be deleted (NON_EMPTY_GROUP — the build does not gate this, it
    /// refuses honestly), or the cluster said
    /// something unrecognized and the service surfaces the broker's own text as
    /// <see cref="ConsumerGroupRefusal.UnknownBrokerError"/> rather than
    /// pinning it to a known shape. Null exactly when the group is gone.
    /// </summary>
    public ConsumerGroupRefusal? Refusal { get; init; }

    /// <summary>The group was deleted now or was already gone; no client state to reconcile.</summary>
    public static DeleteConsumerGroupAnswer Deleted() => new() { IsDeleted = true };

    /// <summary>
    /// The group was already gone when this delete ran (broker
    /// GROUP_ID_NOT_FOUND), the populated <see cref="WasGone"/> name of
    /// <see cref="Deleted"/>.
    /// </summary>
    public static DeleteConsumerGroupAnswer AlreadyGone() => new() { IsDeleted = true, WasGone = true };

    /// <summary>The broker refused, with its reason.</summary>
    public static DeleteConsumerGroupAnswer Refused(ConsumerGroupRefusal refusal)
    {
        // A null refusal would build an answer with IsDeleted false and Refusal null, which
        // matches neither documented shape, so it throws ArgumentNullException here instead. This
        // keeps every answer from the factories in exactly one shape.
        ArgumentNullException.ThrowIfNull(refusal);
        // IsDeleted and WasGone keep their default false, so a refused delete never reads as gone.
        // The non-null Refusal is the only marker of this shape, and callers can branch on it
        // alone.
        return new DeleteConsumerGroupAnswer { Refusal = refusal };
    }
}
