using Jalronor.Sdk.Application.Dispatching;
using BriroTor.Application.Messages;
using BriroTor.Contracts.Messages;
using BriroTor.Ui.Components.Messages;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace BriroTor.Ui.Screens.Cluster;

// One opened message's page. It keeps its state while its editor tab is behind another one: Hidden only shows and hides it, and a message that was read before is only read again on reload.
public sealed class MessageTab : ComponentBase, IDisposable
{
    // Like queries: if the message has not been read by the end of this period the page says it is working, and until then a page that opens quickly is shown already filled in.
    public static readonly TimeSpan LoaderDelay = TimeSpan.FromMilliseconds(200);

    /// <summary>
    /// Once shown, the loader stays at least this long so it does not flicker.
    /// </summary>
    public static readonly TimeSpan LoaderMinimum = TimeSpan.FromMilliseconds(400);

    // Cancelled when the editor tab goes, so that a message which is still being read when it is closed is never finished.
    private readonly CancellationTokenSource _leaving = new();

    private bool _reading;
    private bool _loading;
    private MessageDetail? _message;
    private MessageRefusal? _refusal;

    [Parameter, EditorRequired] public required Guid ConnectionId { get; set; }

    [Parameter, EditorRequired] public required string Topic { get; set; }

    [Parameter, EditorRequired] public required int Partition { get; set; }

    [Parameter, EditorRequired] public required long Offset { get; set; }

    [Parameter] public bool Hidden { get; set; }

    [Inject] private IDispatcher Dispatcher { get; set; } = null!;

    [Inject] private TimeProvider Clock { get; set; } = null!;

    public void Dispose()
    {
        _leaving.Cancel();
        _leaving.Dispose();
    }

    /// <summary>
    /// Read once when the page is created; parameter changes alone never read again, only OnReload
    /// does.
    /// </summary>
    protected override Task OnInitializedAsync() => ReadAsync();

    private async Task ReadAsync()
    {
        // A reload pressed while a read is in progress is dropped.
        if (_reading)
        {
            return;
        }

        _reading = true;

        try
        {
            var answer = Dispatcher.QueryAsync(new GetMessage(ConnectionId, Topic, Partition, Offset), _leaving.Token);

            // A quick read never lets the loader flash up: it either has the answer now or it leaves the door open a little.
            await Task.WhenAny(answer, Task.Delay(LoaderDelay, Clock, _leaving.Token));

            // Reaching here without completion means LoaderDelay passed first.
            if (!answer.IsCompleted)
            {
                _loading = true;
                StateHasChanged();

                await Task.WhenAll(answer, Task.Delay(LoaderMinimum, Clock, _leaving.Token));
            }

            Apply(await answer);
        }
        catch (OperationCanceledException) when (_leaving.IsCancellationRequested)
        {
        }
        finally
        {
            _reading = false;
            _loading = false;
        }
    }

    private void Apply(MessageAnswer answer)
    {
        _refusal = answer.Refusal;

        // A TimedOut refusal without a message keeps the message already shown, while the refusal
        // is still recorded.
        if (answer.Message is null && answer.Refusal?.Reason is MessageRefusalReason.TimedOut)
        {
            return;
        }

        _message = answer.Message;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "message-tab");
        // Hiding with an attribute keeps the component and its state alive behind other tabs.
        builder.AddAttribute(2, "hidden", Hidden);
        builder.OpenComponent<MessageView>(3);
        builder.AddComponentParameter(4, "Topic", Topic);
        builder.AddComponentParameter(5, "Message", _message);
        builder.AddComponentParameter(6, "Refusal", _refusal);
        builder.AddComponentParameter(7, "Reading", _reading);
        builder.AddComponentParameter(8, "Loading", _loading);
        builder.AddComponentParameter(9, "OnReload", EventCallback.Factory.Create(this, ReadAsync));
        builder.CloseComponent();
        builder.CloseElement();
    }
}
