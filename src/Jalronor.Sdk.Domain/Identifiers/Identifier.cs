using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;

namespace Jalronor.Sdk.Domain.Identifiers;

/// <summary>
/// Makes, writes and reads typed identifiers. The canonical form is the <see cref="Guid"/> in its
/// hyphenated lower-case form (<c>"D"</c>), the same in every session and on every machine.
/// </summary>
public static class Identifier
{
    private const string CanonicalFormat = "D";

    /// <summary>Makes a new identifier of type <typeparamref name="T"/>.</summary>
    public static T New<T>()
        where T : IIdentifier<T> =>
        Maker<T>.Make(Guid.NewGuid());

    /// <summary>Writes <paramref name="id"/> in its canonical form.</summary>
    public static string ToCanonicalString<T>(this T id)
        where T : IIdentifier<T> =>
        id.Value.ToString(CanonicalFormat);

    /// <summary>Reads an identifier written in its canonical form.</summary>
    /// <exception cref="FormatException">The text is not an identifier in its canonical form.</exception>
    public static T Parse<T>(string s)
        where T : IIdentifier<T>
    {
        ArgumentNullException.ThrowIfNull(s);

        return TryParse<T>(s, out var id)
            ? id
            : throw new FormatException($"'{s}' is not a {typeof(T).Name} in its canonical form.");
    }

    /// <summary>Reads an identifier written in its canonical form, or says it could not.</summary>
    public static bool TryParse<T>([NotNullWhen(true)] string? s, [MaybeNullWhen(false)] out T result)
        where T : IIdentifier<T>
    {
        if (Guid.TryParseExact(s, CanonicalFormat, out var value))
        {
            result = Maker<T>.Make(value);
            return true;
        }

        result = default;
        return false;
    }

    /// <summary>
    /// Builds a <typeparamref name="T"/> through its constructor taking the <see cref="Guid"/>;
    /// compiled once per identifier type.
    /// </summary>
    private static class Maker<T>
    {
        public static readonly Func<Guid, T> Make = Compile();

        private static Func<Guid, T> Compile()
        {
            var constructor = typeof(T).GetConstructor([typeof(Guid)])
                ?? throw new InvalidOperationException($"{typeof(T).Name} has no public constructor taking its Guid.");
            var value = Expression.Parameter(typeof(Guid), "value");

            return Expression.Lambda<Func<Guid, T>>(Expression.New(constructor, value), value).Compile();
        }
    }
}
