/*
 * Defines an immutable tree node record whose optional Children list decides whether the node
 * counts as a branch.
 */
using System.Diagnostics.CodeAnalysis;

namespace BriroTor.Ui.Components.Trees;

/// <summary>
/// A lazy-loading tree node.
/// </summary>
public sealed record TreeItem
{
    public required string Key { get; init; }
    public required string Text { get; init; }

    public string? Highlight { get; init; }

    public string? Icon { get; init; }

    public string? Hint { get; init; }

    public IReadOnlyList<TreeItem>? Children { get; init; }

    public bool Placeholder { get; init; }

    public string? Title { get; init; }

    public bool Loading { get; init; }

    public bool SeparatorBefore { get; init; }

    /// <summary>
    /// Any non-null Children counts as a branch, even an empty list; only null makes a leaf.
    /// </summary>
    public bool IsBranch => Children is not null;
}
