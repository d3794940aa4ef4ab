namespace Jalronor.Sdk.AppCatalog.Contracts;

/// <summary>Whether a registered app is ready to carry traffic, and the reason.</summary>
/// <remarks>The API client only passes it through.</remarks>
public sealed record AppReadinessResponse;
