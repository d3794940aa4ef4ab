namespace Jalronor.Sdk.AppCatalog.Contracts;

/// <summary>The new connection shape of a registered app.</summary>
/// <remarks>The API client only passes it through.</remarks>
public sealed record ChangeConnectionRequest;
