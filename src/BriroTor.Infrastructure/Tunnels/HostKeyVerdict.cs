namespace BriroTor.Infrastructure.Tunnels;

/// <summary>How an offered host key compares to the stored one.</summary>
internal enum HostKeyVerdict
{
    /// <summary>
    /// The offered key matches the stored one.
    /// </summary>
    Known,
    /// <summary>
    /// No key is stored for this host yet.
    /// </summary>
    Unknown,

    /// <summary>
    /// Stored, and different — a changed server key is an attack or a reinstall.
    /// </summary>
    Changed,
}
