using System.Runtime.InteropServices;

namespace BriroTor.Application.About;

/// <summary>
/// The read model behind Garvotec's About sheet: the built version and the running build's identity, the
/// runtime, the machine, the embedded Kafka client library, and the third-party notices.
/// </summary>
public sealed record AboutGarvotec
{
    /// <summary>The version of the running build; never empty — a developing build is stated as <c>0.0.0</c>.</summary>
    public required string Version { get; init; }

    /// <summary>What follows the build-metadata separator of the informational version; <c>null</c> where absent.</summary>
    public string? Commit { get; init; }

    /// <summary>The running runtime's version, stripped of the runtime's own name.</summary>
    public required string DotNet { get; init; }

    /// <summary>The running machine's operating system's identity.</summary>
    public required string System { get; init; }

    /// <summary>The running machine's instruction set.</summary>
    public required Architecture Architecture { get; init; }

    /// <summary>The version of the embedded <c>librdkafka</c> build; <c>null</c> where there is none to name.</summary>
    public required string? Librdkafka { get; init; }

    /// <summary>The list of what Garvotec itself is built upon, with the license each is used under and where each license is read.</summary>
    /// <remarks>The narrative dependencies — by name, project, and SPDX license with a link — not a legal transcript.</remarks>
    public required IReadOnlyList<ThirdPartyNotice> Notices { get; init; }
}
