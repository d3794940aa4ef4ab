namespace BriroTor.Ui.Components.Topics;

/// <summary>
/// One entry's in-progress edit: the editable value, whether its save is in
/// flight, and its last validation error, keyed by entry name.
/// </summary>
public sealed record ConfigEdit
{
    /// <summary>The entry this edit belongs to.</summary>
    public required string Name { get; init; }

    /// <summary>The value as currently typed, not yet applied.</summary>
    public required string Value { get; init; }

    /// <summary>Whether the entry's save is in flight.</summary>
    public bool Saving { get; init; }

    /// <summary>The last save's validation error, when it was rejected.</summary>
    public string? Error { get; init; }
}
