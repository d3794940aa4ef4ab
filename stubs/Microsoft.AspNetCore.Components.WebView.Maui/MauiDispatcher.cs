// Stands in for the BlazorWebView's dispatcher of Microsoft.AspNetCore.Components.WebView.Maui: Blazor's work runs on MAUI's main thread.
using IMauiDispatcher = Microsoft.Maui.Dispatching.IDispatcher;
using Microsoft.JSInterop;
using Microsoft.Maui.Dispatching;

namespace Microsoft.AspNetCore.Components.WebView.Maui;

internal sealed class MauiDispatcher : Dispatcher
{
    private readonly IMauiDispatcher _dispatcher;

    public MauiDispatcher(IMauiDispatcher dispatcher)
    {
        _dispatcher = dispatcher;
    }

    public override bool CheckAccess() => !_dispatcher.IsDispatchRequired;

    public override Task InvokeAsync(Action workItem) =>
        InvokeAsync(() =>
        {
            workItem();
            return Task.FromResult(true);
        });

    public override Task InvokeAsync(Func<Task> workItem) =>
        InvokeAsync(async () =>
        {
            await workItem();
            return true;
        });

    public override Task<TResult> InvokeAsync<TResult>(Func<TResult> workItem) =>
        InvokeAsync(() => Task.FromResult(workItem()));

    /// <summary>
    /// On the main thread the work runs at once; from any other it is queued there. Run at once, a call
    /// into the script of a page that is gone is thrown to the caller, the JS runtime, which ends the call
    /// as disconnected; carried in the task, it would leave the call waiting for an answer.
    /// </summary>
    public override Task<TResult> InvokeAsync<TResult>(Func<Task<TResult>> workItem)
    {
        if (!CheckAccess())
            return _dispatcher.DispatchAsync(workItem);
        try
        {
            return workItem();
        }
        catch (Exception error) when (error is not JSDisconnectedException)
        {
            return Task.FromException<TResult>(error);
        }
    }
}
