namespace Jalronor.Sdk.Composition.Settings;

/// <summary>
/// The declarations the release was built with.
/// </summary>
internal sealed class SettingDefinitions : ISettingDefinitions
{
    /// <summary>
    /// Ordinal and sorted, so All lists declarations in one fixed order by key, and two keys that
    /// differ only in case are two separate declarations.
    /// </summary>
    private readonly SortedDictionary<string, SettingDefinition> _declared =
        new(StringComparer.Ordinal);

    /// <summary>
    /// Unlike declared keys, excluded paths compare without regard to case, so one path added twice
    /// in two casings is kept once.
    /// </summary>
    private readonly SortedSet<string> _excluded =
        new(StringComparer.OrdinalIgnoreCase);

    /// <inheritdoc />
    public IReadOnlyList<SettingDefinition> All
        => _declared.Values.ToArray();

    /// <inheritdoc />
    public IReadOnlyList<string> Excluded
        => _excluded.ToArray();

    /// <inheritdoc />
    public SettingDefinition? Find(string key)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(key);

        return _declared.GetValueOrDefault(key);
    }

    /// <summary>
    /// Adds declarations read out of an assembly that spoke about the setting model.
    /// </summary>
    /// <param name="definitions">The declarations.</param>
    /// <exception cref="SettingDefinitionConflictException">
    /// When two declarations hold the same key with two different shapes.
    /// </exception>
    public void Declare(IEnumerable<SettingDefinition> definitions)
    {
        ArgumentNullException.ThrowIfNull(definitions);

        foreach (var definition in definitions)
        {
            // A key may be declared again only when both declarations are equal as records. The
            // first one is kept.
            if (_declared.TryGetValue(definition.Key, out var existing))
            {
                if (existing != definition)
                {
                    throw SettingDefinitionConflictException.Of(existing, definition);
                }

                continue;
            }

            _declared.Add(definition.Key, definition);
        }
    }

    /// <summary>
    /// Says which capability names these keys, once a mounting has been read.
    /// </summary>
    /// <param name="keys">The keys of the options.</param>
    /// <param name="candidacy"><inheritdoc cref="ProviderCandidacy" path="/summary"/></param>
    public void BelongTo(IEnumerable<string> keys, ProviderCandidacy candidacy)
    {
        foreach (var key in keys)
        {
            // Keys nobody declared are passed over, not added.
            if (_declared.TryGetValue(key, out var declared))
            {
                // The record is replaced, not changed in place, so a declaration handed out
                // earlier keeps the candidacy it had.
                _declared[key] = declared with { Candidacy = candidacy };
            }
        }
    }

    /// <summary>
    /// Says that these values are declared in code out of reach of every way this package speaks of one.
    /// </summary>
    /// <param name="paths">The paths.</param>
    public void Exclude(IEnumerable<string> paths)
    {
        ArgumentNullException.ThrowIfNull(paths);

        foreach (var path in paths)
        {
            _excluded.Add(path);
        }
    }

}
