namespace BriroTor.Contracts.Connections;

/// <summary>
/// What the shell hears from <see cref="IConnectionUpdateClient.DuplicateAsync"/>.
/// Either the copy that was made, in which case it is the freshest copy of the
/// connection the app keeps, or a refusal every other client already shows by
/// the same name.
/// </summary>
public sealed record DuplicateConnectionAnswer
{
    public SavedConnectionSummary? Copy { get; init; }

    public ConnectionRefusalReason? Refusal { get; init; }

    /// <summary>
    /// Each factory sets only one of Copy and Refusal, so Refusal is meaningful only when this is
    /// false.
    /// </summary>
    public bool IsDuplicated => Copy is not null;

    public static DuplicateConnectionAnswer Duplicated(SavedConnectionSummary copy)
    {
        ArgumentNullException.ThrowIfNull(copy);

        return new DuplicateConnectionAnswer
        {
            Copy = copy
        };
    }

    /// <summary>
    /// Copy stays null here, so IsDuplicated is false and the caller reads the reason from Refusal.
    /// </summary>
    public static DuplicateConnectionAnswer Gone() => new()
    {
        Refusal = ConnectionRefusalReason.ConnectionGone
    };
}
