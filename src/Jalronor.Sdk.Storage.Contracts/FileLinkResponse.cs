namespace Jalronor.Sdk.Storage.Contracts;

/// <summary>
/// A download URL together with the moment it stops working.
/// </summary>
public sealed record FileLinkResponse
{
    public required string Url { get; init; }

    /// <summary>
    /// Absolute moment with offset, so expiry compares correctly across time zones.
    /// </summary>
    public required DateTimeOffset ExpiresOn { get; init; }
}
