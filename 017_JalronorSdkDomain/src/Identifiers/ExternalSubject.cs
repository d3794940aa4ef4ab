namespace Jalronor.Sdk.Domain.Identifiers;

/// <summary>
/// A person as an external identity provider knows them: the provider, and the subject it names
/// them by.
/// </summary>
public sealed record ExternalSubject
{
    /// <summary>Gets the name of the provider that vouched for the person.</summary>
    public required string Provider { get; init; }

    /// <summary>Gets the subject the provider names the person by.</summary>
    public required string Subject { get; init; }
}
