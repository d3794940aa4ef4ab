using System.Globalization;

namespace BriroTor.Infrastructure.Protocol;

/// <summary>
/// Where one broker is dialled, as the cluster's metadata advertises it.
/// </summary>
internal sealed record BrokerEndpoint
{
    public required string Host { get; init; }

    public required int Port { get; init; }

    /// <summary><c>host:port</c>, as a person reads it in a refusal.</summary>
    public override string ToString() => string.Create(CultureInfo.InvariantCulture, $"{Host}:{Port}");
}
