namespace Jalronor.Sdk.AppCatalog.Contracts;

/// <summary>The value a setting is tried with, without being set.</summary>
/// <remarks>The API client only passes it through.</remarks>
public sealed record ProbeSettingRequest;
