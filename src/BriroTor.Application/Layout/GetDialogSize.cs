/*
 * Reads one dialog's remembered size by key from the layout repository and returns it as a view.
 * The query record carries only the key, and the handler does the reading.
 */
using Jalronor.Sdk.Application.Handlers;
using Jalronor.Sdk.Application.Queries;
using BriroTor.Contracts.Layout;

namespace BriroTor.Application.Layout;

/// <summary>The size the dialog under <c>Key</c> was last left at, or <c>null</c> when none was kept.</summary>
public sealed record GetDialogSize(string Key) : IQuery<DialogSizeView?>;

internal sealed class GetDialogSizeHandler : IQueryHandler<GetDialogSize, DialogSizeView?>
{
    private readonly IWindowLayoutRepository _layouts;

    public GetDialogSizeHandler(IWindowLayoutRepository layouts)
    {
        ArgumentNullException.ThrowIfNull(layouts);
        _layouts = layouts;
    }

    public async Task<DialogSizeView?> HandleAsync(GetDialogSize query, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(query);

        var size = await _layouts.GetDialogSizeAsync(query.Key, cancellationToken).ConfigureAwait(false);
        // A missing size stays null instead of becoming a view, so callers can tell that none was
        // kept.
        return size is null ? null : DialogSizing.ViewOf(size);
    }
}
