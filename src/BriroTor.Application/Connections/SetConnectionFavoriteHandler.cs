/*
 * Sets or clears the favorite flag on a stored connection. It looks the connection up by the
 * command's Guid and answers ConnectionGone when nothing is found; otherwise it stores the result
 * of MarkedFavorite in place of the old entity.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Jalronor.Sdk.Application.Handlers;
using BriroTor.Contracts.Connections;
using BriroTor.Domain.Connections;

namespace BriroTor.Application.Connections;

internal sealed class SetConnectionFavoriteHandler
    : ICommandHandler<SetConnectionFavorite, OrganizeAnswer>
{
    private readonly IConnectionRepository _connections;

    public SetConnectionFavoriteHandler(IConnectionRepository connections)
    {
        ArgumentNullException.ThrowIfNull(connections);
        _connections = connections;
    }

    public async Task<OrganizeAnswer> HandleAsync(
        SetConnectionFavorite command, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(command);

        var found = await _connections
            .GetAsync(new ConnectionId(command.Id), cancellationToken)
            .ConfigureAwait(false);
        if (found is null)
        {
            return OrganizeAnswer.Refused(OrganizeRefusalReason.ConnectionGone);
        }

        // The value returned by MarkedFavorite is what gets written back, and Done is returned
        // only after ReplaceAsync completes.
        await _connections
            .ReplaceAsync(found.MarkedFavorite(command.Favorite), cancellationToken)
            .ConfigureAwait(false);
        return OrganizeAnswer.Done();
    }
}
