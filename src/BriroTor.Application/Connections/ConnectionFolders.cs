using System.Collections.Generic;
using System.Linq;

using BriroTor.Domain.Connections;

namespace BriroTor.Application.Connections;

/// <summary>
/// Reads the folders a store already holds a connection in, under the
/// case-insensitive name comparison they are matched by.
/// </summary>
internal static class ConnectionFolders
{
    /// <summary>
    /// Returns the folder of this name any of <paramref name="connections"/> is
    /// already in, or <see langword="null"/> when none is.
    /// </summary>
    public static FolderName? Named(IEnumerable<ClusterConnection> connections, FolderName name) =>
        connections.Select(connection => connection.Folder)
            .FirstOrDefault(folder => folder is not null && folder.IsTheSameAs(name));

    /// <summary>
    /// Returns every connection in <paramref name="connections"/> that is in this
    /// folder, under the case-insensitive comparison the name is matched by.
    /// </summary>
    public static IReadOnlyList<ClusterConnection> In(IEnumerable<ClusterConnection> connections, FolderName name)
    {
        // Collected into a new list, so the result is a snapshot that does not run the filter
        // again.
        var contained = new List<ClusterConnection>();
        contained.AddRange(connections.Where(connection =>
            connection.Folder is { } folder && folder.IsTheSameAs(name)));
        return contained;
    }
}
