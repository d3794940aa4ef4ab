using System;
using System.IO;

namespace BriroTor.Infrastructure.Tunnels;

/// <summary>
/// The settings of the tunnels of SSH, for a cluster that may only be
/// reached through a host whose key is trusted.
/// <para>
/// SSH is a channel to the host, not to the broker: TUI speaks the Kafka
/// protocol over one, the port the host forwards to the broker's own.
/// </para>
/// </summary>
public sealed class SshTunnelOptions
{
    /// <summary>How long establishing the session waits on the host.</summary>
    public static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(10);

    /// <summary>How often the session tests the host that nothing has died.</summary>
    public static readonly TimeSpan DefaultKeepAlive = TimeSpan.FromSeconds(30);

    /// <summary>The known_hosts file that is read; when unset, the one in the user's home.</summary>
    public string? KnownHostsFile { get; set; }

    /// <summary>
    /// HOME is preferred when it is set and not empty, which falls back to the profile folder on
    /// Windows.
    /// </summary>
    internal string TheKnownHostsFile => KnownHostsFile ?? Path.Combine(
        Environment.GetEnvironmentVariable("HOME") is { Length: > 0 } home
            ? home : Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
        ".ssh", "known_hosts");

    /// <summary>
    /// Both the SSH handshake timeout and the overall connect deadline are this one value.
    /// </summary>
    public TimeSpan Timeout { get; set; } = DefaultTimeout;
    public TimeSpan KeepAlive { get; set; } = DefaultKeepAlive;
}
