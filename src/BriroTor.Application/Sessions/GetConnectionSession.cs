/*
 * Answers a query for one connection's saved tab session: the handler loads it from the repository
 * by connection id and returns its view, using a fresh session when none is stored.
 */
using BriroTor.Contracts.Sessions;
using BriroTor.Domain.Connections;
using Jalronor.Sdk.Application.Handlers;
using Jalronor.Sdk.Application.Queries;

namespace BriroTor.Application.Sessions;

public sealed record GetConnectionSession(Guid Id) : IQuery<ConnectionSessionView>;

internal sealed class GetConnectionSessionHandler : IQueryHandler<GetConnectionSession, ConnectionSessionView>
{
    private readonly IConnectionSessionRepository _sessions;

    public GetConnectionSessionHandler(IConnectionSessionRepository sessions)
    {
        ArgumentNullException.ThrowIfNull(sessions);
        _sessions = sessions;
    }

    public async Task<ConnectionSessionView> HandleAsync(GetConnectionSession query, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(query);
        var session = await _sessions.GetAsync(new ConnectionId(query.Id), cancellationToken).ConfigureAwait(false);
        // A null load is not an error; the answer is then the view of ConnectionSession.Fresh.
        return SessionTranslation.ViewOf(session ?? Domain.Sessions.ConnectionSession.Fresh);
    }
}
