using System;
using System.Diagnostics.CodeAnalysis;
using Jalronor.Sdk.Domain;

namespace BriroTor.Domain.Connections;

/// <summary>
/// The name of one folder in the catalog: not empty, no longer than
/// <see cref="MaximumLength"/>, and with no slash in it.
/// </summary>
public sealed record FolderName
{
    public const int MaximumLength = 60;

    private FolderName(string value) => Value = value;

    public string Value { get; }

    public static bool TryParse(
        string? text, [NotNullWhen(true)] out FolderName? name, [NotNullWhen(false)] out Error? error)
    {
        // Null and blank count as empty; the trimmed text is measured and kept.
        string candidate = text?.Trim() ?? string.Empty;

        // Only the first failing rule is reported, so a 70-character name with a slash reports too
        // long.
        error = candidate.Length switch
        {
            0 => ConnectionErrors.FolderRequired(),
            > MaximumLength => ConnectionErrors.FolderTooLong(),
            _ when candidate.Contains('/') => ConnectionErrors.FolderHasSlash(),
            _ => null
        };

        name = error is null ? new FolderName(candidate) : null;
        return name is not null;
    }

    public bool IsTheSameAs(FolderName other)
    {
        ArgumentNullException.ThrowIfNull(other);
        // Case is ignored, so "Ops" matches "ops", while record equality still tells them apart.
        return string.Equals(Value, other.Value, StringComparison.OrdinalIgnoreCase);
    }

    public override string ToString() => Value;
}
