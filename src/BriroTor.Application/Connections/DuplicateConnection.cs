using Jalronor.Sdk.Application.Commands;
using BriroTor.Contracts.Connections;

namespace BriroTor.Application.Connections;

/// <summary>
/// A request to copy a saved connection: its settings, and — where the
/// secret store will give them up — its password, TLS key password and
/// SSH tunnel secrets. The copy takes no name of its own: the server gives
/// it the next unused <c>Copy of …</c>.
/// </summary>
public sealed record DuplicateConnection(Guid Id)
    : ICommand<DuplicateConnectionAnswer>;
