/*
 * Reads one connection's saved window layout and turns it into the view the screen uses. The
 * query's Guid is wrapped as a ConnectionId for the repository, and WindowLayoutTranslation.ViewOf
 * does the mapping, including sides and floating bounds.
 */
using Jalronor.Sdk.Application.Handlers;
using Jalronor.Sdk.Application.Queries;
using BriroTor.Contracts.Layout;
using BriroTor.Domain.Connections;

namespace BriroTor.Application.Layout;

/// <summary>How the window of the connection <c>Id</c> was left; the default layout when it never was.</summary>
public sealed record GetWindowLayout(Guid Id) : IQuery<WindowLayoutView>;

internal sealed class GetWindowLayoutHandler : IQueryHandler<GetWindowLayout, WindowLayoutView>
{
    private readonly IWindowLayoutRepository _layouts;

    public GetWindowLayoutHandler(IWindowLayoutRepository layouts)
    {
        ArgumentNullException.ThrowIfNull(layouts);
        _layouts = layouts;
    }

    public async Task<WindowLayoutView> HandleAsync(GetWindowLayout query, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(query);

        var layout = await _layouts.GetAsync(new ConnectionId(query.Id), cancellationToken).ConfigureAwait(false);
        // The repository's result goes straight to ViewOf, which reads its members.
        return WindowLayoutTranslation.ViewOf(layout);
    }
}
