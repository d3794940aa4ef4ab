namespace Jalronor.Sdk.Domain.Identifiers;

/// <summary>
/// A person as an external identity provider knows them.
/// </summary>
/// <remarks>Nothing here reads its parts yet, so it declares none.</remarks>
public sealed record ExternalSubject;
