/*
 * Immutable record for one connection, holding a Guid identity, display strings and a
 * ProjectColor, plus optional grouping data; required members must be set in the initializer.
 */
using BriroTor.Ui.Primitives.Feedback;

namespace BriroTor.Ui.Components.Shell;

public sealed record ConnectionEntry
{
    public required Guid             Id        { get; init; }
    public required string           Name      { get; init; }
    public required string           Servers   { get; init; }
    public required string           Initials  { get; init; }
    public required ProjectColor     Color     { get; init; }
    /// <summary>
    /// Optional and nullable, so it can be left unset.
    /// </summary>
    public          string?          Folder    { get; init; }
    /// <summary>
    /// Defaults to false when the initializer omits it.
    /// </summary>
    public          bool             Favorite  { get; init; }
}
