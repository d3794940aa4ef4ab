/*
 * Immutable records describe window layout: BoundsRecord holds a rectangle, LayoutRecord holds one
 * layout's sizes, sides and keyed settings, and LayoutsRecord pairs a default layout with layouts
 * keyed by connection Guid.
 */
using BriroTor.Domain.Layout;

namespace BriroTor.Infrastructure.Layout;

internal sealed record BoundsRecord {
	public required int X { get; init; }

	public required int Y { get; init; }

	public required int Width { get; init; }

	public required int Height { get; init; }
}

internal sealed record LayoutRecord {
	public required int ClusterExplorerWidth { get; init; }

	public int? ClusterExplorerHeight { get; init; }

	public ToolWindowSide? ExplorerSide { get; init; }

	public ToolWindowSide? DockSide { get; init; }

	public BoundsRecord? Floating { get; init; }

	public double? EditorSplit { get; init; }

	/// <summary>
	/// Two-level map from outer string key to inner string key to an int value; null when not set.
	/// </summary>
	public IReadOnlyDictionary<string, IReadOnlyDictionary<string, int>>? Columns { get; init; }

	public IReadOnlyDictionary<string, SizeRecord>? Dialogs { get; init; }

	public bool? ShowInternalTopics { get; init; }
}

internal sealed record LayoutsRecord {
	/// <summary>
	/// Not marked required, so an object initializer may leave this and Connections null.
	/// </summary>
	public LayoutRecord Default { get; init; }

	public IReadOnlyDictionary<Guid, LayoutRecord> Connections { get; init; }

	public int? ClusterExplorerWidth { get; init; }
}
