using BriroTor.Contracts.Connections;
using Jalronor.Sdk.Application.Commands;

namespace BriroTor.Application.Connections;

/// <summary>
/// Chooses a destination and writes the connections named by <see cref="Ids" /> to it.
/// </summary>
/// <remarks>
/// Opens the save dialogue pre-filled with a JSON file name, so the command itself names no
/// destination. Identifiers that match no stored connection are skipped; when none match, or the
/// dialogue is declined, nothing is saved.
/// </remarks>
public sealed record ExportConnections(IReadOnlyList<Guid> Ids) : ICommand<ExportConnectionsAnswer>
{
    /// <summary>Gets the file name offered when the dialogue opens.</summary>
    public const string SuggestedName = "garvotec-connections.json";
}
