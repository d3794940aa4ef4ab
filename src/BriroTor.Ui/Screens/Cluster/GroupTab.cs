using Jalronor.Sdk.Application.Dispatching;
using BriroTor.Application.Groups;
using BriroTor.Contracts.Groups;
using BriroTor.Ui.Components.Groups;
using BriroTor.Ui.Primitives.Tables;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace BriroTor.Ui.Screens.Cluster;

// One consumer group's page: who is behind on what, with everything it could tell us about. It keeps its state while its editor tab is behind another one; Hidden only shows and hides it.
public sealed class GroupTab : ComponentBase, IDisposable
{
    // Like messages: if it has not answered by the end of this period the page says it is working, and until then a page that answers quickly shows nothing new.
    public static readonly TimeSpan LoaderDelay = TimeSpan.FromMilliseconds(200);

    /// <summary>
    /// Once the loader is shown it stays at least this long, so it does not blink on and off.
    /// </summary>
    public static readonly TimeSpan LoaderMinimum = TimeSpan.FromMilliseconds(400);

    // The read is cancelled as soon as the editor tab goes, so a query for a group nobody is looking at any more is never finished.
    private readonly CancellationTokenSource _leaving = new();

    private bool _reading;
    private bool _loading;
    private ConsumerGroupDetailView? _detail;
    private ConsumerGroupRefusal? _refusal;
    private int? _revision;
    private ConsumerGroupView? _view;
    private bool _focusRefresh;

    [Parameter, EditorRequired] public required Guid ConnectionId { get; set; }

    [Parameter, EditorRequired] public required string Group { get; set; }

    [Parameter] public bool Hidden { get; set; }

    [Parameter] public int Revision { get; set; }

    [Parameter] public EventCallback<string> OnDelete { get; set; }

    [Parameter] public IReadOnlyDictionary<string, int>? Widths { get; set; }

    [Parameter] public EventCallback<ColumnWidth> OnResizeColumn { get; set; }

    [Inject] private IDispatcher Dispatcher { get; set; } = null!;

    [Inject] private TimeProvider Clock { get; set; } = null!;

    public void Dispose()
    {
        _leaving.Cancel();
        _leaving.Dispose();
    }

    // Asks the view to focus its refresh control once the group has been described. Done after rendering rather than
    // in event handling, because the view is built on the first render.
    public void FocusRefreshOnceDescribed() => _focusRefresh = true;

    /// <summary>
    /// Runs after every render and acts only once a read has finished and the view reference has
    /// been captured.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (!_focusRefresh || _reading || _view is null)
        {
            return;
        }

        _focusRefresh = false;
        await _view.FocusRefreshAsync();
    }

    /// <summary>
    /// A new Revision triggers a fresh description; other parameter changes, such as Hidden, do not
    /// read again.
    /// </summary>
    protected override Task OnParametersSetAsync()
    {
        if (_revision == Revision)
        {
            return Task.CompletedTask;
        }

        _revision = Revision;
        return DescribeAsync();
    }

    private async Task DescribeAsync()
    {
        // A refresh while a read is running is ignored instead of starting a second query.
        if (_reading)
        {
            return;
        }

        _reading = true;

        try
        {
            var answer = Dispatcher.QueryAsync(new DescribeConsumerGroup(ConnectionId, Group), _leaving.Token);

            // The delay ends early with cancellation when the tab goes; that is then rethrown by
            // awaiting answer or WhenAll and caught below.
            await Task.WhenAny(answer, Task.Delay(LoaderDelay, Clock, _leaving.Token));

            // A query that answered within LoaderDelay never shows the loader at all.
            if (!answer.IsCompleted)
            {
                _loading = true;
                StateHasChanged();

                await Task.WhenAll(answer, Task.Delay(LoaderMinimum, Clock, _leaving.Token));
            }

            var result = await answer;

            _refusal = result.Refusal;
            // A result without a group keeps the last description, so a refusal shows beside the
            // earlier data instead of blanking it.
            _detail = result.Group ?? _detail;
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

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ConsumerGroupView>(0);
        builder.AddComponentParameter(1, "Group", Group);
        builder.AddComponentParameter(2, "Detail", _detail);
        builder.AddComponentParameter(3, "Refusal", _refusal);
        builder.AddComponentParameter(4, "Reading", _reading);
        builder.AddComponentParameter(5, "Loading", _loading);
        builder.AddComponentParameter(6, "Hidden", Hidden);
        // Refresh reuses DescribeAsync, so it obeys the same one-read-at-a-time guard.
        builder.AddComponentParameter(7, "OnRefresh", EventCallback.Factory.Create(this, DescribeAsync));
        builder.AddComponentParameter(8, "OnDelete", EventCallback.Factory.Create(this, () => OnDelete.InvokeAsync(Group)));
        builder.AddComponentParameter(9, "Widths", Widths);
        builder.AddComponentParameter(10, "OnResizeColumn", EventCallback.Factory.Create(this, OnResizeColumn));
        // The reference lets FocusRefreshOnceDescribed reach the view after it has been built.
        builder.AddComponentReferenceCapture(11, value => _view = (ConsumerGroupView)value);
        builder.CloseComponent();
    }
}
