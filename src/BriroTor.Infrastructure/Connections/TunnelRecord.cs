using BriroTor.Domain.Connections;

namespace BriroTor.Infrastructure.Connections;

/// <summary>
/// On-disk shape of a connection's SSH tunnel. Like <see cref="ConnectionRecord"/>, every field
/// may be left out of a hand-edited entry, and no password or passphrase ever lands here: only
/// the key file's path and whether its passphrase sits in the keychain.
/// </summary>
internal sealed record TunnelRecord
{
    public string? Host { get; init; }
    public int? Port { get; init; }
    public string? Username { get; init; }
    /// <summary>Null when the entry names none; an unknown value drops the tunnel on reading.</summary>
    public SshAuthentication? Authentication { get; init; }
    /// <summary>A path to the private key, not the key itself.</summary>
    public string? KeyFile { get; init; }
    /// <summary>True if the key's passphrase is stored in the keychain.</summary>
    public bool KeyHasPassphrase { get; init; }
    public string? HostKeyFingerprint { get; init; }
}
