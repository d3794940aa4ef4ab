namespace Jalronor.Sdk.AppCatalog.Contracts;

/// <summary>The value a setting is set to.</summary>
/// <remarks>The API client only passes it through.</remarks>
public sealed record SetSettingRequest;
