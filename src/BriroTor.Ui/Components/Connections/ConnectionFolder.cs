/*
 * Groups a read-only list of connections under a name; both must be set when the record is
 * created.
 */
using System.Collections.Generic;

namespace BriroTor.Ui.Components.Connections;

public sealed record ConnectionFolder<T>
{
    public required string Name { get; init; }

    public required IReadOnlyList<T> Connections { get; init; }
}
