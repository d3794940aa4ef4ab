namespace Jalronor.Sdk.Domain.Identifiers;

/// <summary>
/// A typed identifier over a <see cref="Guid"/>. <see cref="Identifier"/> writes and reads it in
/// its canonical form, and builds one from its constructor taking the <see cref="Guid"/>.
/// </summary>
/// <typeparam name="TSelf">The identifier type itself.</typeparam>
public interface IIdentifier<TSelf> : IParsable<TSelf>
    where TSelf : IIdentifier<TSelf>
{
    /// <summary>Gets the value the identifier wraps.</summary>
    Guid Value { get; }
}
