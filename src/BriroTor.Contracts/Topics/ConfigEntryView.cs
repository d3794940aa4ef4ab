namespace BriroTor.Contracts.Topics;

/// <summary>One config entry the broker gave back.</summary>
public sealed record ConfigEntryView
{
    /// <summary>Its name.</summary>
    public required string Name { get; init; }

    /// <summary>
    /// Its current value, exactly as the broker gave it.
    /// </summary>
    public required string Value { get; init; }

    /// <summary>
    /// Whether the broker will not give its value back at all, because it counts as secret.
    /// </summary>
    public required bool IsHidden { get; init; }

    /// <summary>Where the broker says this entry's value comes from.</summary>
    public required ConfigEntryOrigin Origin { get; init; }

    /// <summary>Whether the broker says it can never be changed.</summary>
    public bool IsReadOnly { get; init; }
}
