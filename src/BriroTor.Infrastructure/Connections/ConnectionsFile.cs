using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;
using BriroTor.Application.Connections;
using BriroTor.Domain.Connections;
using Jalronor.Sdk.Desktop.Storage;
using Microsoft.Extensions.Logging;

namespace BriroTor.Infrastructure.Connections;

/// <summary>
/// The saved connections, in <c>connections.json</c> in the program's data folder. No secret is
/// written here: those stay in the keychain, under the keys <see cref="ConnectionSecrets"/> names.
/// A file that cannot be read is not overwritten by the next save: it is moved aside, once, and
/// the list says where to, so the person can be told and nothing they wrote by hand is lost.
/// </summary>
public sealed partial class ConnectionsFile : IConnectionRepository
{
    /// <summary>The fixed name of the file beside the program's other.</summary>
    public const string FileName = "connections.json";

    /// <summary>
    /// Web defaults give camel-case names; enums are written by name, so the file stays readable
    /// by eye and reordering an enum does not change what a stored file means. Null members are
    /// left out, so a plain connection writes no tunnel and no TLS files.
    /// </summary>
    internal static readonly JsonSerializerOptions Format = new(JsonSerializerDefaults.Web)
    {
        WriteIndented = true,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
        Converters = { new JsonStringEnumConverter(JsonNamingPolicy.CamelCase) },
    };

    private readonly IAppDataFolder _folder;
    private readonly TimeProvider _time;
    private readonly ILogger<ConnectionsFile> _log;
    /// <summary>
    /// One at a time: every read-change-write holds this, so two saves cannot each read the old
    /// file and lose the other's change.
    /// </summary>
    private readonly SemaphoreSlim _turn = new(1, 1);

    public ConnectionsFile(IAppDataFolder folder, TimeProvider time, ILogger<ConnectionsFile> log)
    {
        ArgumentNullException.ThrowIfNull(folder);
        ArgumentNullException.ThrowIfNull(time);
        ArgumentNullException.ThrowIfNull(log);
        _folder = folder;
        _time = time;
        _log = log;
    }

    private string ThePath => Path.Combine(_folder.Path, FileName);

    public async Task<StoredConnections> ListAsync(CancellationToken cancellationToken)
    {
        await _turn.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            var (connections, movedAside) = await ReadAsync(cancellationToken).ConfigureAwait(false);
            return new StoredConnections { Connections = connections, MovedAside = movedAside };
        }
        finally
        {
            _turn.Release();
        }
    }

    public async Task<ClusterConnection?> GetAsync(ConnectionId id, CancellationToken cancellationToken)
    {
        await _turn.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            return (await ReadAsync(cancellationToken).ConfigureAwait(false)).Connections
                .FirstOrDefault(connection => connection.Id == id);
        }
        finally
        {
            _turn.Release();
        }
    }

    public async Task AddAsync(ClusterConnection connection, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(connection);

        await _turn.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            // Appended, so the file keeps the order the connections were added in.
            var (stored, _) = await ReadAsync(cancellationToken).ConfigureAwait(false);
            await WriteAsync([.. stored, connection], cancellationToken).ConfigureAwait(false);
        }
        finally
        {
            _turn.Release();
        }
    }

    public async Task ReplaceAsync(ClusterConnection connection, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(connection);

        await _turn.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            var (stored, _) = await ReadAsync(cancellationToken).ConfigureAwait(false);
            // Replaced in its place; a connection that is no longer there is not brought back, and
            // the file is left untouched.
            if (stored.All(each => each.Id != connection.Id))
            {
                return;
            }

            await WriteAsync([.. stored.Select(each => each.Id == connection.Id ? connection : each)], cancellationToken)
                .ConfigureAwait(false);
        }
        finally
        {
            _turn.Release();
        }
    }

    public async Task RemoveAsync(ConnectionId id, CancellationToken cancellationToken)
    {
        await _turn.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            var (stored, _) = await ReadAsync(cancellationToken).ConfigureAwait(false);
            // When the connection is not there the file is left untouched, so removing twice
            // writes nothing.
            if (stored.All(each => each.Id != id))
            {
                return;
            }

            await WriteAsync([.. stored.Where(each => each.Id != id)], cancellationToken).ConfigureAwait(false);
        }
        finally
        {
            _turn.Release();
        }
    }

    private async Task WriteAsync(IReadOnlyList<ClusterConnection> connections, CancellationToken cancellationToken)
    {
        var record = new ConnectionsRecord { Connections = [.. connections.Select(ConnectionRecords.Of)] };

        // The folder may not exist on the first save.
        Directory.CreateDirectory(_folder.Path);

        var temporary = ThePath + ".tmp";
        // WriteThrough asks the system to put the bytes on disk before the move makes them the
        // real file.
        await using (var stream = new FileStream(
            temporary, FileMode.Create, FileAccess.Write, FileShare.None, 4096, FileOptions.WriteThrough))
        {
            await JsonSerializer.SerializeAsync(stream, record, Format, cancellationToken).ConfigureAwait(false);
        }

        // Writing to a side file and moving it over the real one means a reader never meets a
        // half-written file; a failure before the move leaves the previous file whole.
        File.Move(temporary, ThePath, overwrite: true);
    }

    /// <summary>
    /// Reads the file; no connections when there is no file yet, and no connections with the path
    /// the file was moved to when it could not be read.
    /// </summary>
    private async Task<(IReadOnlyList<ClusterConnection> Connections, string? MovedAside)> ReadAsync(
        CancellationToken cancellationToken)
    {
        if (!File.Exists(ThePath))
        {
            // No file yet is the same as no connections.
            return ([], null);
        }

        try
        {
            var json = await File.ReadAllTextAsync(ThePath, cancellationToken).ConfigureAwait(false);
            // A file holding the JSON literal null, or an entry the connection checks refuse, is
            // treated as unreadable like any other bad content: dropping the one entry would lose
            // it at the next save without a word.
            var record = JsonSerializer.Deserialize<ConnectionsRecord>(json, Format)
                         ?? throw new JsonException("The file holds null.");
            return ([.. (record.Connections ?? []).Select(ConnectionOf)], null);
        }
        catch (JsonException)
        {
            return ([], MoveAside());
        }
    }

    private static ClusterConnection ConnectionOf(ConnectionRecord record) =>
        record is not null && ConnectionRecords.TryRead(record, out var connection)
            ? connection
            : throw new JsonException("A connection of the file is not one the program can open.");

    /// <summary>
    /// Moves the unreadable file beside itself under a name carrying the time it was found, so a
    /// second unreadable file never replaces the first; the next save starts a fresh one.
    /// </summary>
    private string MoveAside()
    {
        var stamp = _time.GetUtcNow().ToString("yyyyMMdd'T'HHmmss'Z'", CultureInfo.InvariantCulture);
        var aside = Path.Combine(_folder.Path, $"connections.unreadable-{stamp}.json");
        File.Move(ThePath, aside, overwrite: false);
        Unreadable(_log, ThePath, aside);
        return aside;
    }

    [LoggerMessage(EventId = 1, Level = LogLevel.Warning,
        Message = "The connections at {Path} could not be read; the file was moved aside to {MovedTo}.")]
    private static partial void Unreadable(ILogger log, string path, string movedTo);
}
