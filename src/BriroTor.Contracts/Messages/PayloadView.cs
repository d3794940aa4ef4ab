namespace BriroTor.Contracts.Messages;

/// <summary>
/// One key or value, described the way the tool shows it. Kind stands alone: it does not depend
/// on which field of a row holds it.
/// </summary>
public sealed record PayloadView
{
    /// <summary>
    /// Set from the payload alone, so a key and a value are described alike.
    /// </summary>
    public required PayloadViewKind Kind { get; init; }

    /// <summary>
    /// What to show the reader for this key or value.
    /// </summary>
    public required string Summary { get; init; }
}
