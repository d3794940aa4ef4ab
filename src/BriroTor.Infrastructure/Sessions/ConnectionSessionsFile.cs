/*
 * Keeps each connection's saved window layout (tool window, one or two tab groups, focus and split
 * orientation) in one JSON file in the program's data folder. Each public call holds the
 * single-slot semaphore for its whole run, reads and maps the entire file into domain sessions,
 * and saves or removes by writing the full list back through a temporary file. A missing or
 * unreadable file reads as empty, and saving keeps at most the 50 most recently saved connections.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using BriroTor.Application.Sessions;
using BriroTor.Domain.Connections;
using BriroTor.Domain.Sessions;
using Jalronor.Sdk.Desktop.Storage;
using Microsoft.Extensions.Logging;

namespace BriroTor.Infrastructure.Sessions;

/// <summary>
/// What the windows of the connections were left as at, in
/// <c>sessions.json</c> in the program's data folder, for every one of them.
/// </summary>
public sealed partial class ConnectionSessionsFile : IConnectionSessionRepository
{
    /// <summary>The fixed name of the file beside the program's other.</summary>
    public const string FileName = "sessions.json";

    /// <summary>
    /// How many connections the file still keeps: one more, and the one
    /// that went longest unseen goes with what it held.
    /// </summary>
    public const int MaximumConnections = 50;

    /// <summary>
    /// Web defaults give camelCase names and case-insensitive reading; WhenWritingNull drops null
    /// fields, so a focused group of 0 and an unsplit session leave no trace in the file; nullable
    /// annotations make a null in a non-nullable property a JsonException on reading.
    /// </summary>
    private static readonly JsonSerializerOptions Format = new(JsonSerializerDefaults.Web)
    {
        WriteIndented = true,
        RespectNullableAnnotations = true,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
    };

    private readonly IAppDataFolder _folder;
    private readonly ILogger<ConnectionSessionsFile> _log;
    /// <summary>
    /// Lets one read-modify-write run at a time, but only within this instance; without it two
    /// saves could each read the old file and one would lose the other's entry.
    /// </summary>
    private readonly SemaphoreSlim _turn = new(1, 1);

    public ConnectionSessionsFile(IAppDataFolder folder, ILogger<ConnectionSessionsFile> log)
    {
        ArgumentNullException.ThrowIfNull(folder);
        ArgumentNullException.ThrowIfNull(log);

        _folder = folder;
        _log = log;
    }

    /// <summary>
    /// Rebuilt from the folder on every use rather than stored.
    /// </summary>
    private string ThePath => Path.Combine( _folder.Path, FileName );

    public async Task<ConnectionSession?> GetAsync( ConnectionId id, CancellationToken cancellationToken )
    {
        await _turn.WaitAsync( cancellationToken ).ConfigureAwait( false );
        try
        {
            // Yields null when the connection has no entry; if an id appeared twice, the first
            // entry wins.
            return ( await ReadAsync( cancellationToken ).ConfigureAwait( false ) )
                .Where( each => each.Connection == id )
                .Select( each => each.Session )
                .FirstOrDefault();
        }
        finally
        {
            _turn.Release();
        }
    }

    /// <summary>
    /// If the file is unreadable it reads as empty, so this write replaces it with this connection
    /// alone.
    /// </summary>
    public async Task SaveAsync( ConnectionId id, ConnectionSession session, CancellationToken cancellationToken )
    {
        ArgumentNullException.ThrowIfNull( session );

        await _turn.WaitAsync( cancellationToken ).ConfigureAwait( false );
        try
        {
            // Dropping the id before appending moves a re-saved connection to the end, so position
            // means recency. With 50 stored, a new id makes 51 and TakeLast drops the front one;
            // re-saving a stored id gives 49 plus 1 and drops nothing.
            var kept = ( await ReadAsync( cancellationToken ).ConfigureAwait( false ) )
                .Where( each => each.Connection != id )
                .Append( ( id, session ) )
                .TakeLast( MaximumConnections );

            // The sequence is lazy and is only walked inside WriteAsync, over the list ReadAsync
            // already built.
            await WriteAsync( kept, cancellationToken ).ConfigureAwait( false );
        }
        finally
        {
            _turn.Release();
        }
    }

    public async Task RemoveAsync( ConnectionId id, CancellationToken cancellationToken )
    {
        await _turn.WaitAsync( cancellationToken ).ConfigureAwait( false );
        try
        {
            var stored = await ReadAsync( cancellationToken ).ConfigureAwait( false );
            // Nothing is written when the id is absent, which also leaves an unreadable file as it
            // is.
            if ( stored.All( each => each.Connection != id ) )
            {
                return;
            }

            await WriteAsync( stored.Where( each => each.Connection != id ), cancellationToken ).ConfigureAwait( false );
        }
        finally
        {
            _turn.Release();
        }
    }

    private async Task WriteAsync( IEnumerable<(ConnectionId Connection, ConnectionSession Session)> kept,
        CancellationToken cancellationToken )
    {
        var record = new SessionsRecord
        {
            Sessions = [ .. kept.Select( each => RecordOf( each.Connection, each.Session ) ) ]
        };

        // Ensures the folder exists before the stream is opened in it.
        Directory.CreateDirectory( _folder.Path );

        // Serialising into a side file and then moving it over means the real file is only ever
        // replaced whole; a failure or cancellation mid-write leaves the old file untouched.
        var temporary = ThePath + ".tmp";
        await using ( var stream = new FileStream( temporary, FileMode.Create, FileAccess.Write, FileShare.None,
            bufferSize: 4096, FileOptions.WriteThrough ) )
        {
            await JsonSerializer.SerializeAsync( stream, record, Format, cancellationToken ).ConfigureAwait( false );
        }

        File.Move( temporary, ThePath, overwrite: true );
    }

    private async Task<IReadOnlyList<(ConnectionId Connection, ConnectionSession Session)>> ReadAsync(
        CancellationToken cancellationToken )
    {
        // A missing file is the normal first-run case and is not logged.
        if ( !File.Exists( ThePath ) )
        {
            return [];
        }

        try
        {
            var json = await File.ReadAllTextAsync( ThePath, cancellationToken ).ConfigureAwait( false );
            // A file holding a JSON null is turned into a JsonException so it takes the same
            // logged path as any other bad content.
            var record = JsonSerializer.Deserialize<SessionsRecord>( json, Format )
                         ?? throw new JsonException( "The file holds null." );

            // The list is built here, inside the try, so a mapping error from any one entry is
            // caught and makes the whole file read as empty.
            return [ .. record.Sessions.Select( session =>
                ( new ConnectionId( session.Connection ), SessionOf( session ) ) ) ];
        }
        catch ( Exception ex ) when ( ex is JsonException or IOException or UnauthorizedAccessException
                                        or ArgumentException )
        {
            Unreadable( _log, ThePath );
            return [];
        }
    }

    private static ConnectionSession SessionOf( SessionRecord session )
    {
        // The first group always exists; the second only when the record has Second.
        var first = GroupOf( session.Tabs, session.Selected );

        var groups = session.Second is { } second
            ? new[] { first, GroupOf( second.Tabs, second.Selected ) }
            : new[] { first };

        // An absent focused group means 0, the reverse of how RecordOf writes it.
        return ConnectionSession.Of( session.ToolWindowOpen, groups, session.FocusedGroup ?? 0,
            OrientationOf( session.Orientation ) );
    }

    private static SessionTabGroup GroupOf( IReadOnlyList<TabRecord> tabs, int? selected )
    {
        ArgumentNullException.ThrowIfNull( tabs );

        var group = tabs.Select( TabOf ).ToList();

        // An index outside the tabs gives no selection: selected 3 with two tabs yields null.
        var chosen = selected is { } at && at >= 0 && at < group.Count ? group[at].Key : null;
        return SessionTabGroup.Of( group, chosen );
    }

    /// <summary>
    /// A missing orientation reads as vertical; an unknown one throws and is caught in ReadAsync.
    /// </summary>
    private static SessionSplitOrientation OrientationOf( string? orientation ) => orientation switch
    {
        "vertical" or null => SessionSplitOrientation.Vertical,
        "horizontal" => SessionSplitOrientation.Horizontal,
        _ => throw new ArgumentException( "The orientation is neither of the two.", nameof( orientation ) )
    };

    /// <summary>
    /// Each kind needs all of its fields present: a message tab needs topic, partition and offset,
    /// and anything else throws.
    /// </summary>
    private static SessionTab TabOf( TabRecord tab ) => tab switch
    {
        { Kind: "topic", Topic: { } topic } => new TopicSessionTab
        {
            Topic = topic,
            Section = SectionOf( tab.Section )
        },
        { Kind: "group", Group: { } group } => new GroupSessionTab { Group = group },
        { Kind: "message", Topic: { } messageTopic, Partition: { } partition, Offset: { } offset } =>
            new MessageSessionTab { Topic = messageTopic, Partition = partition, Offset = offset },
        _ => throw new ArgumentException( "A tab is of no kind, or lacks what its kind needs.", nameof( tab ) )
    };

    /// <summary>
    /// A missing section means the messages section.
    /// </summary>
    private static TopicSessionSection SectionOf( string? section ) => section switch
    {
        "messages" or null => TopicSessionSection.Messages,
        "partitions" => TopicSessionSection.Partitions,
        "configuration" => TopicSessionSection.Configuration,
        _ => throw new ArgumentException( "The section is none of the tab of a topic.", nameof( section ) )
    };

    /// <summary>
    /// Assumes the session has at least one group, and a second one whenever IsSplit is true.
    /// </summary>
    private static SessionRecord RecordOf( ConnectionId id, ConnectionSession session )
    {
        var first = session.Groups[0];
        return new SessionRecord
        {
            Connection = id.Value,
            ToolWindowOpen = session.ToolWindowOpen,
            Tabs = [ .. first.Tabs.Select( RecordOf ) ],
            Selected = IndexOfSelected( first ),
            Second = !session.IsSplit ? null : new TabGroupRecord
            {
                Tabs = [ .. session.Groups[1].Tabs.Select( RecordOf ) ],
                Selected = IndexOfSelected( session.Groups[1] )
            },
            FocusedGroup = session.FocusedGroup == 0 ? null : session.FocusedGroup,
            Orientation = session.Orientation == SessionSplitOrientation.Horizontal ? "horizontal" : "vertical"
        };
    }

    private static int? IndexOfSelected( SessionTabGroup group )
    {
        // Finds the position of the first tab whose key equals the selected key; with no selection
        // or no match it is -1 and null is stored.
        var at = group.Tabs.Select( tab => tab.Key ).ToList().IndexOf( group.Selected ?? string.Empty );
        return at < 0 ? null : at;
    }

    /// <summary>
    /// The inverse of TabOf; any section other than partitions or configuration is written as
    /// messages.
    /// </summary>
    private static TabRecord RecordOf( SessionTab tab ) => tab switch
    {
        TopicSessionTab topic => new TabRecord
        {
            Kind = "topic",
            Topic = topic.Topic,
            Section = topic.Section switch
            {
                TopicSessionSection.Partitions => "partitions",
                TopicSessionSection.Configuration => "configuration",
                _ => "messages"
            }
        },
        GroupSessionTab group => new TabRecord { Kind = "group", Group = group.Group },
        MessageSessionTab message => new TabRecord
        {
            Kind = "message",
            Topic = message.Topic,
            Partition = message.Partition,
            Offset = message.Offset
        },
        _ => throw new ArgumentOutOfRangeException( nameof( tab ), tab, "The tab is of no kind the file keeps." )
    };

    /// <summary>
    /// The body is source-generated from this attribute.
    /// </summary>
    [LoggerMessage( EventId = 1, Level = LogLevel.Warning,
        Message = "What the windows of the connections were left as at {Path} could not be read; nothing is kept until the next save." )]
    private static partial void Unreadable( ILogger log, string path );
}
