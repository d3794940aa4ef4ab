using BriroTor.Contracts.Connections;

namespace BriroTor.Application.Connections;

/// <summary>Takes a file written by another application into the application's own form. The import parses; how a
/// file's rows become clusters and security is left to the orchestration that assembles them.</summary>
public interface IConnectionImport
{
    /// <summary>
    /// The kind of file this import understands; DefaultPath and ReadAsync concern files of this
    /// kind only.
    /// </summary>
    ConnectionsFileKind Kind { get; }

    /// <summary>The path a first import reads when the user named none — where the other application keeps its file.
    /// Empty when this machine has nothing of the kind.</summary>
    string DefaultPath { get; }

    /// <summary>The connections it describes, however the other application kept its file.</summary>
    Task<IReadOnlyList<ExchangedConnection>> ReadAsync(string path, CancellationToken cancellationToken);
}
