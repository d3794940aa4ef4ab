using System;
using System.Diagnostics.CodeAnalysis;
using Jalronor.Sdk.Domain;

namespace BriroTor.Domain.Connections;

public sealed record ConnectionName
{
    public const int MaximumLength = 100;

    private static readonly char[] Separators = { '-', '_', '.', ' ', '(', ')' };

    private ConnectionName(string value) => Value = value;

    public string Value { get; }

    /// <summary>The two letters that stand for the connection wherever its
    /// name alone would take too much room. Taken from the first letters of
    /// the first two words of the name, or from the first two letters of a
    /// name of one word.</summary>
    public string Initials
    {
        get
        {
            // TryParse refuses an empty name, so Value always has at least one character for the
            // slices below. For example, "dev-cluster (eu)" gives "DC" and "x" gives "X".
            string[] words = Value.Split(Separators, StringSplitOptions.RemoveEmptyEntries);
            string letters = words.Length switch
            {
                >= 2 => words[0][..1] + words[1][..1],
                1 => words[0][..Math.Min(2, words[0].Length)],
                // A name of nothing but separators: keep its first letter.
                _ => Value[..1]
            };
            return letters.ToUpperInvariant();
        }
    }

    public static bool TryParse(string? text, [NotNullWhen(true)] out ConnectionName? name, [NotNullWhen(false)] out Error? error)
    {
        // Null and blank both count as empty; the trimmed text is what gets measured and kept.
        string candidate = text?.Trim() ?? string.Empty;

        error = candidate.Length switch
        {
            0 => ConnectionErrors.NameRequired(),
            > MaximumLength => ConnectionErrors.NameTooLong(),
            _ => null
        };

        name = error is null ? new ConnectionName(candidate) : null;
        return name is not null;
    }

    public bool IsTheSameAs(ConnectionName other)
    {
        ArgumentNullException.ThrowIfNull(other);
        // Case is ignored here, so "Prod" matches "prod", while record equality still tells them
        // apart.
        return string.Equals(Value, other.Value, StringComparison.OrdinalIgnoreCase);
    }

    public override string ToString() => Value;
}
