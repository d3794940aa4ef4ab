/*
 * Stores one connection's tab session sent as a view: the handler checks the command, translates
 * the view into a domain session and hands it to the repository under the connection id.
 */
using BriroTor.Contracts.Sessions;
using BriroTor.Domain.Connections;
using Jalronor.Sdk.Application.Commands;
using Jalronor.Sdk.Application.Handlers;

namespace BriroTor.Application.Sessions;

public sealed record SaveConnectionSession(Guid Id, ConnectionSessionView Session) : ICommand;

internal sealed class SaveConnectionSessionHandler : ICommandHandler<SaveConnectionSession>
{
    private readonly IConnectionSessionRepository _sessions;

    public SaveConnectionSessionHandler(IConnectionSessionRepository sessions)
    {
        ArgumentNullException.ThrowIfNull(sessions);
        _sessions = sessions;
    }

    public Task HandleAsync(SaveConnectionSession command, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(command);
        // SessionOf reads the view's members directly, so a missing session is rejected here with
        // a null-argument exception.
        ArgumentNullException.ThrowIfNull(command.Session);
        return _sessions.SaveAsync(new ConnectionId(command.Id),
            SessionTranslation.SessionOf(command.Session), cancellationToken);
    }
}
