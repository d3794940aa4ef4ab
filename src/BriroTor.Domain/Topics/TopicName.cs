using Jalronor.Sdk.Domain;

namespace BriroTor.Domain.Topics;

/// <summary>
/// Name of a topic: what you give to produce to it and to consume from it. It encapsulates the
/// validation Kafka demands before accepting a name: it accepts only letters, digits and the marks
/// '-', '.' and '_', it is not empty nor '.' nor '..', and it does not pass 249 characters. Two names
/// that do not differ but only by exchanging a '.' for a '_' are the same resource inside Kafka, which
/// is why every name also knows how to say if it <see cref="CollidesWith"/> another.
///
/// Depends on nothing: with Kafka or the terminal behind, parsing a name is the same as without them.
/// </summary>
public sealed record TopicName
{
    /// <summary>
    /// The longest a topic name accepts: Kafka refuses the rest, because the filenames of its
    /// partitions stop fitting.
    /// </summary>
    public const int MaximumLength = 249;

    /// <summary>
    /// The mark Kafka reserves for itself at the beginning of the names of the topics it puts aside
    /// for itself.
    /// </summary>
    private const char TheInternalMark = '_';

    /// <summary>The name itself, already validated.</summary>
    public string Value { get; }

    private TopicName(string value)
    {
        Value = value;
    }

    /// <summary>
    /// Validates <paramref name="text"/> and gives it back as a topic name, or says why it is not one
    /// through <paramref name="error"/>: a name written by hand is not an exception, it is something
    /// to say to the person who wrote it.
    /// </summary>
    public static bool TryParse(string text, [System.Diagnostics.CodeAnalysis.NotNullWhen(true)] out TopicName? name, [System.Diagnostics.CodeAnalysis.NotNullWhen(false)] out Error? error)
    {
        // A null text is treated as empty, so it is reported as a missing name instead of
        // throwing.
        string value = text ?? string.Empty;

        // Only the first failing arm is reported, and the order matters. A 300-character name with
        // bad marks is reported as too long. "." and ".." pass the character test, so their arm
        // must come before it.
        error = value switch
        {
            "" => TopicErrors.NameRequired(),
            { Length: > MaximumLength } => TopicErrors.NameTooLong(),
            "." or ".." => TopicErrors.NameReserved(),
            _ when !value.All(IsNameCharacter) => TopicErrors.NameInvalid(),
            _ => null
        };

        name = error is null ? new TopicName(value) : null;
        return name is not null;
    }

    /// <summary>
    /// <c>true</c> if the name belongs to the ones Kafka keeps for itself, those starting with the
    /// mark '_'.
    /// </summary>
    public bool IsInternal => IsInternalName(Value);

    /// <summary>
    /// The same as <see cref="IsInternal"/> but over a plain name, such as one read from the cluster
    /// without parsing it.
    /// </summary>
    public static bool IsInternalName(string name)
    {
        // Null is the caller's fault here, not user input, so it throws.
        ArgumentNullException.ThrowIfNull(name);
        // An empty string does not start with the mark, so it is not internal.
        return name.StartsWith(TheInternalMark);
    }

    /// <summary>
    /// <c>true</c> if both names are not literally the same but they point to the same resource
    /// because Kafka turns '.' into '_' when it names an internal thing (a metrics sensor, an
    /// internal topic) and refuses to create the second of the two: creating "wip.orders" when there
    /// is "wip_orders" is not a duplicate error but a name that Kafka set aside for another thing.
    /// </summary>
    public bool CollidesWith(TopicName other)
    {
        ArgumentNullException.ThrowIfNull(other);

        // Equal names never collide, because exact duplicates are a separate matter. Example:
        // "wip.orders" and "wip_orders" both become "wip_orders", so they collide.
        return !string.Equals(Value, other.Value, StringComparison.Ordinal)
            && string.Equals(Value.Replace('.', TheInternalMark), other.Value.Replace('.', TheInternalMark), StringComparison.Ordinal);
    }

    /// <inheritdoc/>
    public override string ToString() => Value;

    /// <summary>The characters a topic name accepts; everything else is not a name.</summary>
    private static bool IsNameCharacter(char character) => char.IsAsciiLetterOrDigit(character) || character is '-' or '.' or '_';
}
