using System;

namespace BriroTor.Domain.Topics;

/// <summary>
/// A topic's effective setting for one built-in config name — the precedence chain already
/// applied.
/// </summary>
///
/// <remarks>
/// <para>
/// <b>Keyed by name and carrying the name.</b> There is no numeric handle per config entry —
/// the name is the entry's only identity, so this entity holds its own <see cref="Name"/>.
/// </para>
///
/// <para>
/// <b>Construct via <see cref="Of"/>, never the init syntax.</b> The parameterless
/// constructor is private, so the route through which a new TopicConfigEntry instance comes
/// into existence is the <see cref="Of"/> factory, which applies the sensitive-value collapse.
/// </para>
/// </remarks>
///
/// <param name="Name">The built-in config name.</param>
/// <param name="Value">
/// The effective value, or <c>null</c> when <paramref name="IsHidden"/> is true.
/// </param>
/// <param name="IsHidden">
/// <c>is_sensitive: true</c> collapses to this flag: present, but nothing readable.
/// </param>
/// <param name="Origin">Where the effective value came from.</param>
/// <param name="IsReadOnly">Advisory only.</param>
public sealed record TopicConfigEntry
{
    private TopicConfigEntry()
    {
    }

    public required string Name { get; init; }
    /// <summary>
    /// Private init here and on IsHidden keeps a with-expression outside this type from putting a
    /// value back onto a hidden entry.
    /// </summary>
    public string? Value { get; private init; }
    public bool IsHidden { get; private init; }
    public required ConfigOrigin Origin { get; init; }
    public bool IsReadOnly { get; private init; }

    /// <summary>
    /// Builds an entry with the sensitive-value collapse applied — <paramref name="value"/>
    /// is dropped whenever <paramref name="sensitive"/> is true.
    /// </summary>
    public static TopicConfigEntry Of(
        string name, string? value, bool sensitive,
        ConfigOrigin origin, bool readOnly = false)
    {
        // Null and empty names are rejected because the name is the entry's only identity.
        ArgumentException.ThrowIfNullOrEmpty(name);
        return new TopicConfigEntry
        {
            Name = name,
            Value = sensitive ? null : value,
            IsHidden = sensitive,
            Origin = origin,
            IsReadOnly = readOnly,
        };
    }
}
