namespace BriroTor.Contracts.Connections;

public sealed record ConnectionSshTunnel
{
    public string Host { get; init; }

    /// <summary>
    /// Held as text, so nothing in this record checks that it is a number or within port range.
    /// </summary>
    public string Port { get; init; }

    public string Username { get; init; }

    public ConnectionSshAuthentication Authentication { get; init; }

    /// <summary>Only meaningful for <see cref="ConnectionSshAuthentication.KeyFile"/>.</summary>
    public string KeyFile { get; init; }

    /// <summary>
    /// The host's SHA256 fingerprint as OpenSSH prints it, for a connection that
    /// refuses to trust any other key. Optional.
    /// </summary>
    public string HostKeyFingerprint { get; init; }
}
