using BriroTor.Domain.Connections;

namespace BriroTor.Infrastructure.Connections;

/// <summary>
/// The files a connection names that this machine does not have: the TLS certificates and keys,
/// the keytab and the tunnel's private key. A connection read from another machine's file names
/// its paths, so an import tells which of them have to be brought over.
/// </summary>
internal static class MissingFiles
{
    /// <summary>Every named file that does not exist, each once, in the order the connection names them.</summary>
    public static IReadOnlyList<string> Of(ClusterConnection connection)
    {
        ArgumentNullException.ThrowIfNull(connection);

        IEnumerable<string?> named =
        [
            .. connection.Security.Tls?.Files ?? [],
            connection.Security.Kerberos?.Keytab,
            connection.Tunnel?.KeyFile,
        ];
        return [.. named.OfType<string>().Distinct(StringComparer.Ordinal).Where(file => !File.Exists(file))];
    }
}
