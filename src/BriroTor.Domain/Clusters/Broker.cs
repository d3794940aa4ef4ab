using System.Diagnostics.CodeAnalysis;

namespace BriroTor.Domain.Clusters;

/// <summary>One member of the cluster, as its own Metadata says it is.</summary>
public sealed record Broker
{
	/// <summary>The broker's id, as the cluster itself knows it.</summary>
	public required int Id { get; init; }

	/// <summary>The host its metadata advertises.</summary>
	public required string Host { get; init; }

	/// <summary>The port its metadata advertises.</summary>
	public required int Port { get; init; }

	/// <summary>The rack the cluster declares, when any.</summary>
	public string? Rack { get; init; }
}
