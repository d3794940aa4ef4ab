namespace BriroTor.Domain.Topics;

using System.Diagnostics.CodeAnalysis;

using Jalronor.Sdk.Domain;

/// <summary>
/// A request to set or reset one configuration entry. Only the two factories
/// can create one, and both check it against the entries the topic listed.
/// </summary>
public sealed record ConfigChange
{
    /// <summary>The upper bound on a set value's length, in chars.</summary>
    public const int MaximumValueLength = 32_768;

    private ConfigChange()
    {
    }

    /// <summary>The entry's name, echoed back as its key.</summary>
    public required string Name
    {
        get;

        init;
    }

    /// <summary>Whether the value is set or the default is reset.</summary>
    public required ConfigOperation Operation
    {
        get;

        init;
    }

    /// <summary>The value to set; the empty string when the operation is a reset.</summary>
    public string Value
    {
        get;

        private init;
    } = string.Empty;

    /// <summary>Mints a set, or refuses one the broker reported hidden or read-only, did not list, or that exceeds the length ceiling.</summary>
    public static bool TrySet(
        string name,
        string? value,
        IReadOnlyCollection<TopicConfigEntry> listed,
        [NotNullWhen(true)] out ConfigChange? change,
        [NotNullWhen(false)] out Error? error)
    {
        // A null value becomes the empty string and is checked and stored as a set of "", not as a
        // reset.
        var setValue = value ?? string.Empty;
        // The listing check runs first, so an unlisted, hidden or read-only entry reports that
        // refusal even when the value is also too long. Exactly 32,768 chars passes; 32,769 is
        // refused.
        error = Refusal(name, listed) ?? (setValue.Length > MaximumValueLength
            ? TopicErrors.ConfigTooLong()
            : null);
        // The change is null exactly when an error exists, which keeps both NotNullWhen contracts
        // true.
        change = error is null
            ? new()
            {
                Name = name,
                Operation = ConfigOperation.Set,
                Value = setValue
            }
            : null;

        return change is not null;
    }

    /// <summary>Mints a reset to the default, or refuses one the broker reported hidden or read-only or did not list.</summary>
    public static bool TryReset(
        string name,
        IReadOnlyCollection<TopicConfigEntry> listed,
        [NotNullWhen(true)] out ConfigChange? change,
        [NotNullWhen(false)] out Error? error)
    {
        // A reset carries no value, so only the listing is checked and Value stays empty.
        error = Refusal(name, listed);
        change = error is null
            ? new()
            {
                Name = name,
                Operation = ConfigOperation.Reset
            }
            : null;

        return change is not null;
    }

    private static Error? Refusal(string name, IReadOnlyCollection<TopicConfigEntry> listed)
    {
        ArgumentNullException.ThrowIfNull(listed);

        // Names match ordinally, so case counts. With duplicate names, the first listed entry
        // decides.
        var entry = listed.FirstOrDefault(entry => string.Equals(entry.Name, name, StringComparison.Ordinal));

        if (entry is null)
        {
            return TopicErrors.ConfigInvalid($"The topic lists no entry '{name}'.");
        }

        // A hidden entry is refused with the same read-only error.
        return entry.IsHidden || entry.IsReadOnly ? TopicErrors.ConfigReadOnly() : null;
    }
}
