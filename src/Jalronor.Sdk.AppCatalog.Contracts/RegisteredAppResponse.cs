namespace Jalronor.Sdk.AppCatalog.Contracts;

/// <summary>A registered app's record, as the registry holds it.</summary>
/// <remarks>The API client only passes it through.</remarks>
public sealed record RegisteredAppResponse;
