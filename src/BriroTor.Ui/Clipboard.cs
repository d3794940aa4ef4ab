using Microsoft.JSInterop;

namespace BriroTor.Ui;

/// <summary>
/// The system clipboard, written through the web view's own clipboard API.
/// </summary>
public sealed class Clipboard
{
    private readonly IJSRuntime _script;

    public Clipboard(IJSRuntime script)
    {
        _script = script;
    }

    /// <summary>Puts the text on the clipboard in place of what it held.</summary>
    public Task WriteTextAsync(string text, CancellationToken cancellationToken = default) =>
        _script.InvokeVoidAsync("navigator.clipboard.writeText", cancellationToken, text).AsTask();
}
