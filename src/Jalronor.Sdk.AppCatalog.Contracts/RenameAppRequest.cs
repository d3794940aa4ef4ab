namespace Jalronor.Sdk.AppCatalog.Contracts;

/// <summary>The new display name of a registered app.</summary>
/// <remarks>The API client only passes it through.</remarks>
public sealed record RenameAppRequest;
