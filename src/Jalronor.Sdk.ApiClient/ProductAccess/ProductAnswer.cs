namespace Jalronor.Sdk.ApiClient.ProductAccess;

/// <summary>what a sign-in or a resend answered: the standing, and why it was refused when it was</summary>
public sealed record ProductAnswer
{
    /// <summary>where the holder stands after the call</summary>
    public required ProductStanding Standing { get; init; }

    /// <summary>why the call was refused, or null when it was not</summary>
    public ProductRefusal? Refusal { get; init; }

    /// <summary>the API's own detail on the refusal, when it gave one</summary>
    public string? Detail { get; init; }
}
