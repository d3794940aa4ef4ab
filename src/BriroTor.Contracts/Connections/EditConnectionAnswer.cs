namespace BriroTor.Contracts.Connections;

/// <summary>
/// What the shell hears from <see cref="IConnectionUpdateClient.EditAsync"/>.
/// <see cref="IsSaved"/> is deliberately a small vocabulary: the trusted shell only
/// knows which of its own requests ran to the end, so the list-wide questions a
/// panel-driven dispatch can also ask come back from the same method as data.
/// </summary>
public sealed record EditConnectionAnswer
{
    /// <summary>
    /// Each factory sets exactly one of IsSaved, IsMissing or a non-empty Refusals.
    /// </summary>
    public bool IsSaved { get; init; }

    public bool IsMissing { get; init; }

    /// <summary>
    /// Defaults to empty, so the Saved and Missing answers never carry a null list.
    /// </summary>
    public IReadOnlyList<ConnectionRefusal> Refusals { get; init; } = [];

    public static EditConnectionAnswer Saved() => new()
    {
        IsSaved = true
    };

    public static EditConnectionAnswer Missing() => new()
    {
        IsMissing = true
    };

    public static EditConnectionAnswer Refused(IReadOnlyList<ConnectionRefusal> refusals)
    {
        ArgumentNullException.ThrowIfNull(refusals);
        // An empty list would give an answer that is neither saved, missing nor refused, so it is
        // rejected.
        if (refusals.Count is 0)
        {
            throw new ArgumentException(
                "A refused connection is refused for at least one field.",
                nameof(refusals));
        }

        return new EditConnectionAnswer
        {
            Refusals = refusals
        };
    }
}
