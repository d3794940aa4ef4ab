using Jalronor.Sdk.Application.Commands;
using Jalronor.Sdk.Application.Handlers;
using BriroTor.Contracts.Layout;
using BriroTor.Domain.Connections;

namespace BriroTor.Application.Layout;

/// <summary>Keeps <c>Layout</c> as how the window of the connection <c>Id</c> was left.</summary>
public sealed record SaveWindowLayout(Guid Id, WindowLayoutView Layout) : ICommand;

internal sealed class SaveWindowLayoutHandler : ICommandHandler<SaveWindowLayout>
{
    private readonly IWindowLayoutRepository _layouts;

    public SaveWindowLayoutHandler(IWindowLayoutRepository layouts)
    {
        ArgumentNullException.ThrowIfNull(layouts);
        _layouts = layouts;
    }

    public async Task HandleAsync(SaveWindowLayout command, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(command);
        ArgumentNullException.ThrowIfNull(command.Layout);

        // Read first: the dialog sizes the layout also holds are not the view's to overwrite.
        var id = new ConnectionId(command.Id);
        var kept = await _layouts.GetAsync(id, cancellationToken).ConfigureAwait(false);
        await _layouts.SaveAsync(id, WindowLayoutTranslation.LayoutOf(command.Layout, kept), cancellationToken).ConfigureAwait(false);
    }
}
