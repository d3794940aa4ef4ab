using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using BriroTor.Contracts.Connections;

namespace BriroTor.Application.Connections;

/// <summary>
/// Reads a connections file of whichever format a user picks when importing, through
/// the exchange for the application's own file and the import of any other format.
/// </summary>
internal sealed class ConnectionsFileReader
{
    private readonly IConnectionExchange _exchange;
    private readonly IReadOnlyList<IConnectionImport> _imports;

    /// <exception cref="ArgumentNullException">Either argument is <see langword="null"/>.</exception>
    public ConnectionsFileReader(IConnectionExchange exchange, IEnumerable<IConnectionImport> imports)
    {
        ArgumentNullException.ThrowIfNull(exchange);
        ArgumentNullException.ThrowIfNull(imports);

        _exchange = exchange;
        // Copied once, so the imports are enumerated a single time and later changes to the passed
        // sequence are not seen.
        _imports = [.. imports];
    }

    /// <summary>
    /// Returns the connections of <paramref name="path"/>, read as
    /// <paramref name="kind"/>'s format, or <see langword="null"/> when no import
    /// reads that format.
    /// </summary>
    public Task<IReadOnlyList<ExchangedConnection>?> ReadAsync(
        ConnectionsFileKind kind, string path, CancellationToken cancellationToken)
    {
        // The application's own format always goes through the exchange, even if an import reports
        // that kind.
        if (kind is ConnectionsFileKind.Garvotec)
            return _exchange.ReadAsync(path, cancellationToken);

        // If several imports report the same kind, the first one registered reads it. If none
        // does, the result is a completed null rather than an exception.
        var import = _imports.FirstOrDefault(import => import.Kind == kind);
        return import is null
            ? Task.FromResult<IReadOnlyList<ExchangedConnection>?>(null)
            : import.ReadAsync(path, cancellationToken);
    }

    /// <summary>
    /// Returns the default path of a format's file, or <see langword="null"/> when no
    /// import reads that format.
    /// </summary>
    public string? DefaultPathOf(ConnectionsFileKind kind) =>
        _imports.FirstOrDefault(import => import.Kind == kind)?.DefaultPath;
}
