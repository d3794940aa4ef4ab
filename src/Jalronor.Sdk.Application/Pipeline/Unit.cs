namespace Jalronor.Sdk.Application.Pipeline;

/// <summary>
/// Stands where a command would answer nothing: the "nothing" that can stand inside a generic
/// parameter, and the only value worth naming.
/// </summary>
public readonly struct Unit : IEquatable<Unit>
{
    /// <summary>The one nothing — there is no other value to tell apart.</summary>
    public static Unit Value { get; }

    /// <summary>
    /// Every Unit equals every other, so equality and the constant hash of 0 agree for any two
    /// values.
    /// </summary>
    public bool Equals(Unit other) => true;

    public override bool Equals(object? obj) => obj is Unit;

    /// <summary>
    /// Constant because all values are equal; any other hash would break dictionary lookups keyed
    /// on Unit.
    /// </summary>
    public override int GetHashCode() => 0;

    public static bool operator ==(Unit left, Unit right) => left.Equals(right);

    public static bool operator !=(Unit left, Unit right) => !left.Equals(right);
}
