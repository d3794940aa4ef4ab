namespace BriroTor.Contracts.Connections;

/// <summary>
/// The id of a connection just saved, or every field that kept it from being saved.
/// </summary>
public sealed record NewConnectionAnswer
{
    /// <summary>The new connection's id; null when it was refused.</summary>
    public Guid? Id { get; init; }

    /// <summary>
    /// Why the connection was not saved. Defaults to empty, so a saved answer never carries null.
    /// </summary>
    public IReadOnlyList<ConnectionRefusal> Refusals { get; init; } = [];

    public static NewConnectionAnswer Saved(Guid id) => new() { Id = id };

    public static NewConnectionAnswer Refused(IReadOnlyList<ConnectionRefusal> refusals)
    {
        ArgumentNullException.ThrowIfNull(refusals);
        // An empty list would give an answer that is neither saved nor refused.
        if (refusals.Count is 0)
        {
            throw new ArgumentException(
                "A refused connection is refused for at least one field.", nameof(refusals));
        }

        return new NewConnectionAnswer { Refusals = refusals };
    }
}
