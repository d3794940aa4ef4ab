using BriroTor.Domain.Connections;

namespace BriroTor.Application.Connections;

/// <summary>Reads and writes a file of connections — the interchange format, containers and all, whichever one the
/// file is in. Turning the parsed forms back into domain connections is between the application and the security
/// stored with it, and lives with them.</summary>
public interface IConnectionExchange
{
    /// <summary>Writes the file in the newest container the application reads.</summary>
    Task WriteAsync(Stream stream, IReadOnlyList<ClusterConnection> connections, CancellationToken cancellationToken);

    /// <summary>Reads the file, taking the container from what the file says about itself.</summary>
    Task<IReadOnlyList<ExchangedConnection>> ReadAsync(string path, CancellationToken cancellationToken);
}
