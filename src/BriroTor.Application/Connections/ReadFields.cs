namespace BriroTor.Application.Connections;

using System.Collections.Generic;
using BriroTor.Contracts.Connections;
using BriroTor.Domain.Connections;

/// What a form's text reads as, and why it reads as nothing at all.
internal sealed record ReadFields
{
	public required ConnectionName Name { get; init; }
	public required BootstrapServers Servers { get; init; }
	public required ConnectionSecurity Security { get; init; }
	public SshTunnel? Tunnel { get; init; }
	/// <summary>
	/// Refusals says why the text reads as nothing. Tunnel alone is optional.
	/// </summary>
	public required IReadOnlyList<ConnectionRefusal> Refusals { get; init; }
}
