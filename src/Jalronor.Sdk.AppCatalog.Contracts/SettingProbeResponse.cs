namespace Jalronor.Sdk.AppCatalog.Contracts;

/// <summary>What the service said of a probed value.</summary>
/// <remarks>The API client only passes it through.</remarks>
public sealed record SettingProbeResponse;
