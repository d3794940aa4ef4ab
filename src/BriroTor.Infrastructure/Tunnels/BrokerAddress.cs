using System.Globalization;

namespace BriroTor.Infrastructure.Tunnels;

/// <summary>
/// One Kafka bootstrap server as it is written in the cluster's connection –
/// <c>host:port</c> (<c>[::1]:9092</c> for IPv6).
/// </summary>
internal readonly record struct BrokerAddress
{
    public required string Host { get; init; }

    public required int Port { get; init; }

    /// <summary>
    /// The address of a server entry; <c>host:port</c> and – unlike
    /// <see cref="System.Uri"/> and <see cref="System.Net.IPEndPoint"/> – an
    /// IPv6 literal without its brackets.
    /// </summary>
    public static BrokerAddress OfServer(string server)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(server);

        // The last colon separates the port, since IPv6 hosts contain colons of their own.
        int separator = server.LastIndexOf(':');
        // A missing colon, an empty host or a port with a sign, spaces or no digits is rejected.
        if (separator <= 0 || !int.TryParse(server.AsSpan(separator + 1), NumberStyles.None, CultureInfo.InvariantCulture, out int port))
            throw new ArgumentException("The server has no port.", nameof(server));

        // "[::1]:9092" gives host "::1" and port 9092.
        return new BrokerAddress { Host = server[..separator].Trim('[', ']'), Port = port };
    }

    public override string ToString()
        => string.Create(CultureInfo.InvariantCulture, $"{Host}:{Port}");
}
