namespace BriroTor.Application.About;

/// <summary>
/// One of the libraries Garvotec itself is built upon — the typefaces, the Kafka client library, and the
/// others — by name and SPDX license with a link, not a legal transcript.
/// </summary>
public sealed record ThirdPartyNotice
{
    /// <summary>The dependency's name.</summary>
    public required string Name { get; init; }

    /// <summary>The SPDX license the dependency is used under.</summary>
    public required string License { get; init; }

    /// <summary>Where the dependency's own license text is read.</summary>
    public required Uri LicenseAddress { get; init; }
}
