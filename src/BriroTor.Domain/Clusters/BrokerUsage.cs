using System.Diagnostics.CodeAnalysis;

namespace BriroTor.Domain.Clusters;

/// <summary>
/// One broker's storage: the bytes under its log directories and the size and
/// free space of the volume they live on; <c>null</c> where that was not
/// reported for every directory.
/// </summary>
public sealed record BrokerUsage
{
	/// <summary>The broker this is about.</summary>
	public required int Broker { get; init; }

	/// <summary>The bytes measured on disk under the broker's <c>log.dirs</c>.</summary>
	public required long Bytes { get; init; }

	/// <summary>
	/// The bytes the broker's data volume can hold, or <c>null</c> where some
	/// directory did not report it.
	/// </summary>
	public required long? DiskTotal { get; init; }

	/// <summary>
	/// The bytes still free on the broker's data volume, or <c>null</c> where
	/// some directory did not report it.
	/// </summary>
	public required long? DiskFree { get; init; }

	/// <summary>
	/// The free share of the volume, or <c>null</c> when the total is unknown or
	/// not positive, or the free space is unknown.
	/// </summary>
	public double? FreeShare =>
		DiskTotal is > 0 and var total && DiskFree is { } free
			? (double) free / total
			: null;

	/// <summary>
	/// Combines one broker's directories: the bytes add up, and so does the
	/// volume's size and free space — but a partial sum presented as the whole
	/// would read as a complete answer, so ANY directory without both figures
	/// leaves them <c>null</c>.
	/// </summary>
	public static BrokerUsage Of(int broker, IReadOnlyList<DirUsage> dirs)
	{
		ArgumentNullException.ThrowIfNull(dirs);
		// An empty list counts as unknown, not as a volume of zero bytes. Without the Count check,
		// All would return true and both figures would become zero.
		var pooled = dirs.Count > 0 &&
					 dirs.All(dir => dir is { DiskTotal: not null, DiskFree: not null });

		// Enumerable.Sum over long is checked arithmetic, so an overflowing total throws
		// OverflowException. Example: directories reporting 100/40 and 100/40 give DiskTotal 200,
		// DiskFree 80 and FreeShare 0.4.
		return new BrokerUsage
		{
			Broker = broker, Bytes = dirs.Sum(dir => dir.Bytes),
			DiskTotal = pooled ? dirs.Sum(dir => dir.DiskTotal!.Value) : null,
			DiskFree = pooled ? dirs.Sum(dir => dir.DiskFree!.Value) : null
		};
	}
}
