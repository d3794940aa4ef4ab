using System.Text.Json;
using BriroTor.Application.Connections;
using BriroTor.Domain.Connections;

namespace BriroTor.Infrastructure.Connections;

/// <summary>
/// The application's own file of connections, as an export writes it and an import reads it back:
/// the records of <c>connections.json</c> in a container that names itself. Secrets never travel
/// in it; an imported connection asks for them again, and names the key files this machine lacks.
/// </summary>
public sealed class ConnectionsExportFile : IConnectionExchange
{
    /// <summary>The name written into the container.</summary>
    public const string FormatName = "garvotec.connections";

    /// <summary>The newest container this reads, and the one it writes.</summary>
    public const int Version = 1;

    /// <summary>An export holds a few lines a connection; a file this size has already gone wrong.</summary>
    public const long MaximumLength = 16 * 1024 * 1024;

    /// <summary>The same shape as <see cref="ConnectionsFile"/>: camel-cased, enums by name, nulls left out.</summary>
    private static readonly JsonSerializerOptions Format = ConnectionsFile.Format;

    /// <inheritdoc />
    public async Task WriteAsync(Stream stream, IReadOnlyList<ClusterConnection> connections,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(stream);
        ArgumentNullException.ThrowIfNull(connections);

        var record = new ExchangeRecord
        {
            Format = FormatName,
            Version = Version,
            Connections = [.. connections.Select(ConnectionRecords.Of)],
        };
        await JsonSerializer.SerializeAsync(stream, record, Format, cancellationToken).ConfigureAwait(false);
    }

    /// <inheritdoc />
    public async Task<IReadOnlyList<ExchangedConnection>?> ReadAsync(string path, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(path);
        var file = new FileInfo(path);
        // A missing or oversized file, broken JSON, another program's format or a newer container
        // all read as unreadable.
        if (!file.Exists || file.Length > MaximumLength)
        {
            return null;
        }

        ExchangeRecord? record;
        try
        {
            await using var stream = file.OpenRead();
            record = await JsonSerializer.DeserializeAsync<ExchangeRecord>(stream, Format, cancellationToken)
                .ConfigureAwait(false);
        }
        catch (JsonException)
        {
            return null;
        }

        if (record?.Connections is not { } connections
            || (record.Format is not null && record.Format != FormatName)
            || record.Version > Version)
        {
            return null;
        }

        // An entry the connection checks refuse is left out; the rest of the file still imports.
        var read = new List<ExchangedConnection>();
        foreach (var each in connections)
        {
            if (each is not null && ConnectionRecords.TryRead(each, out var connection))
            {
                read.Add(new ExchangedConnection { Connection = connection, MissingFiles = MissingFiles.Of(connection) });
            }
        }

        return read;
    }
}
