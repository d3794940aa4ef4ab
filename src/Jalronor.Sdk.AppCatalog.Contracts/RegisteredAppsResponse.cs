namespace Jalronor.Sdk.AppCatalog.Contracts;

/// <summary>Every registered app, both states, in registration order.</summary>
/// <remarks>The API client only passes it through.</remarks>
public sealed record RegisteredAppsResponse;
