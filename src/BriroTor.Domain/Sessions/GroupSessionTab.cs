namespace BriroTor.Domain.Sessions;

/// <summary>
/// The session of a consumer group.
/// </summary>
public sealed record GroupSessionTab : SessionTab
{
    /// <summary>
    /// Named checks the name on init, so a null or blank group throws and Key is never just the
    /// bare slash.
    /// </summary>
    private readonly string group;

    /// <summary>
    /// Gets the consumer group whose state the tab shows.
    /// </summary>
    /// <value>Its name.</value>
    public required string Group { get => group; init => group = Named(value, nameof(Group)); }

    /// <summary>
    /// Gets the key of a tab of group.
    /// </summary>
    /// <value>The name, with a slash marking it as the one of a group among the tabs holding topics.</value>
    public override string Key => $"/{Group}";
}
