using BriroTor.Contracts.Clusters;

namespace BriroTor.Contracts.Topics;

/// <summary>
/// The answer to a request to delete a topic.
/// </summary>
/// <remarks>
/// <para>
/// Every reason the registry declines to delete a topic lands here instead
/// of across the command boundary as a protocol failure: a name whose shape
/// is invalid, or a request the cluster refused. Either carries the refusal
/// reason itself, so the screen can hold the reason rather than parse a
/// message. Exactly one of <see cref="IsDeleted"/>, <see cref="Refused"/>
/// and <see cref="Refusal"/> holds.
/// </para>
/// <para>
/// Deletion is asynchronous: the broker marks the topic for deletion and
/// returns without waiting, so the topic can still be listed for a while
/// after a confirmed delete.
/// </para>
/// </remarks>
public sealed record DeleteTopicAnswer
{
    /// <summary>
    /// The answer when the request to delete the topic was issued: the
    /// broker marks it for deletion, and the deletion itself happens off
    /// the request path.
    /// </summary>
    public static DeleteTopicAnswer Done() => new() { IsDeleted = true };

    /// <summary>
    /// The answer when the name of the topic was itself refused, for the
    /// reason <paramref name="refused"/> gives.
    /// </summary>
    public static DeleteTopicAnswer Invalid(TopicRefusal refused) =>
        new() { Refused = refused ?? throw new ArgumentNullException(nameof(refused)) };

    /// <summary>
    /// The answer when the cluster refused to let the topic be deleted.
    /// </summary>
    public static DeleteTopicAnswer RefusedBy(ClusterRefusal refusal) =>
        new() { Refusal = refusal ?? throw new ArgumentNullException(nameof(refusal)) };

    /// <summary>
    /// <see langword="true"/> when the request to delete the topic was
    /// issued; the deletion itself is asynchronous.
    /// </summary>
    public bool IsDeleted { get; init; }

    /// <summary>
    /// Why the name of the topic was itself refused; or
    /// <see langword="null"/> when the refusal was the cluster's, or the
    /// delete was issued.
    /// </summary>
    /// <seealso cref="Refusal"/>
    public TopicRefusal? Refused { get; init; }

    /// <summary>
    /// Why the cluster refused to let the topic be deleted; or
    /// <see langword="null"/> when the request never left, or the delete
    /// was issued.
    /// </summary>
    /// <seealso cref="Refused"/>
    public ClusterRefusal? Refusal { get; init; }
}
