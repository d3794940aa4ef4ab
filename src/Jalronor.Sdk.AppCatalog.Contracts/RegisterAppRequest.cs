namespace Jalronor.Sdk.AppCatalog.Contracts;

/// <summary>Registers an app: its connection shape and name.</summary>
/// <remarks>The API client only passes it through.</remarks>
public sealed record RegisterAppRequest;
