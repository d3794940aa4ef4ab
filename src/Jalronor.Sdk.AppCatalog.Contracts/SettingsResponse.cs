namespace Jalronor.Sdk.AppCatalog.Contracts;

/// <summary>An app's settings: their schema, or their current state.</summary>
/// <remarks>The API client only passes it through.</remarks>
public sealed record SettingsResponse;
