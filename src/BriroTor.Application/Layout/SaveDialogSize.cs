/*
 * Stores one dialog's size under its key. The handler checks the command and its size, builds a
 * domain DialogSize from the view's width and height, and hands it to the layout repository.
 */
using Jalronor.Sdk.Application.Commands;
using Jalronor.Sdk.Application.Handlers;
using BriroTor.Contracts.Layout;
using BriroTor.Domain.Layout;

namespace BriroTor.Application.Layout;

/// <summary>Remembers <c>Size</c> as the size the dialog under <c>Key</c> opens at next time.</summary>
public sealed record SaveDialogSize(string Key, DialogSizeView Size) : ICommand;

internal sealed class SaveDialogSizeHandler : ICommandHandler<SaveDialogSize>
{
    private readonly IWindowLayoutRepository _layouts;

    public SaveDialogSizeHandler(IWindowLayoutRepository layouts)
    {
        ArgumentNullException.ThrowIfNull(layouts);
        _layouts = layouts;
    }

    /// <summary>
    /// This method is not async: it returns the repository's task as is, so any failure surfaces to
    /// whoever awaits this one.
    /// </summary>
    public Task HandleAsync(SaveDialogSize command, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(command);
        ArgumentNullException.ThrowIfNull(command.Size);

        return _layouts.SaveDialogSizeAsync(
            command.Key, DialogSize.Of(command.Size.Width, command.Size.Height), cancellationToken);
    }
}
