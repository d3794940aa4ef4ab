/*
 * Immutable tab record with a Guid identity, name, initials and ProjectColor, all required at
 * construction.
 */
using BriroTor.Ui.Primitives.Feedback;

namespace BriroTor.Ui.Components.Shell;

public sealed record ConnectionTabItem
{
    public required Guid         Id       { get; init; }
    public required string       Name     { get; init; }
    public required string       Initials { get; init; }
    public required ProjectColor Color    { get; init; }
    /// <summary>
    /// The only optional member; it stays null unless set.
    /// </summary>
    public          string?      Controls { get; init; }
}
