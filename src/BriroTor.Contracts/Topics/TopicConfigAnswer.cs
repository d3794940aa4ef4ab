using System;
using System.Collections.Generic;

namespace BriroTor.Contracts.Topics;

/// <summary>
/// The answer to a topic-settings read — either the rows read or the refusal.
/// </summary>
public sealed record TopicConfigAnswer
{
    /// <summary>The topic's own settings, in the order the reply listed them.</summary>
    public IReadOnlyList<ConfigEntryView> Entries { get; init; }

    /// <summary>Absent unless the read did not happen.</summary>
    public TopicDescriptionRefusal? Refusal { get; init; }

    /// <summary>Builds the positive form from the settings read.</summary>
    /// <param name="entries">The settings, as the reply gave them.</param>
    public static TopicConfigAnswer Described(IReadOnlyList<ConfigEntryView> entries)
    {
        ArgumentNullException.ThrowIfNull(entries);
        // Refusal stays null here, and a null Refusal is what marks a successful read.
        return new() { Entries = entries };
    }

    /// <summary>Builds the refusal form.</summary>
    /// <param name="refusal">Why the read did not happen.</param>
    public static TopicConfigAnswer Refused(TopicDescriptionRefusal refusal)
    {
        ArgumentNullException.ThrowIfNull(refusal);
        // Entries is left null in this form, so callers check Refusal before reading Entries.
        return new() { Refusal = refusal };
    }
}
