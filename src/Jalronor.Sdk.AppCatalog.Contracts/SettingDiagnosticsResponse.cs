namespace Jalronor.Sdk.AppCatalog.Contracts;

/// <summary>The service's diagnostics of the settings.</summary>
/// <remarks>The API client only passes it through.</remarks>
public sealed record SettingDiagnosticsResponse;
