using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BriroTor.Application.Topics;
using BriroTor.Contracts.Topics;
using BriroTor.Ui.Components.Connections;
using BriroTor.Ui.Components.Feedback;
using BriroTor.Ui.Components.Overlays;
using BriroTor.Ui.Components.Shell;
using BriroTor.Ui.Components.Topics;
using BriroTor.Ui.Primitives.Actions;
using BriroTor.Ui.Primitives.Feedback;
using BriroTor.Ui.Primitives.Tables;
using Jalronor.Sdk.Application.Dispatching;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

namespace BriroTor.Ui.Screens.Cluster;

// One topic's effective configuration.
//
// Disposing the page abandons any read or change still under way.
public sealed class TopicConfig : ComponentBase, IDisposable
{
    // How long a read takes to go from nothing to a spinner. A cached or immediate read resolves well under this and never spins; a slow one spins. Between 200 and 500ms - shorter reads as twitchy, longer as lag.
    public static readonly TimeSpan LoaderDelay = TimeSpan.FromMilliseconds(200);

    // Once spinning, the spinner stays at least this long. Prevents flicker when the response arrives just after the delay elapses.
    public static readonly TimeSpan LoaderMinimum = TimeSpan.FromMilliseconds(400);

    // The attribute the page's scoped styles select on.
    private const string CssScope = "b-fo8sehl9u8";

    private readonly CancellationTokenSource _leaving = new();

    private bool _reading;

    private bool _loading;

    private TopicConfigAnswer? _answer;

    private ConfigFilter _filter = ConfigFilter.None;

    private ConfigFilterBar? _bar;

    // The cell being edited, and the value it started from.
    private ConfigEdit? _edit;

    // The value about to be saved once the warning is accepted.
    private ConfigEdit? _erasing;

    [Parameter, EditorRequired]
    public required Guid ConnectionId { get; set; }

    [Parameter, EditorRequired]
    public required string Topic { get; set; }

    // A tab that is set apart stays mounted, so its configuration stays too; `hidden` keeps the DOM while another tab is shown.
    [Parameter]
    public bool Hidden { get; set; }

    [Inject]
    private IDispatcher Dispatcher { get; set; } = null!;

    [Inject]
    private TimeProvider Clock { get; set; } = null!;

    [Inject]
    private IStringLocalizer<TopicConfig> Text { get; set; } = null!;

    [Inject]
    private IStringLocalizer<RefusalMessage> Refusals { get; set; } = null!;

    [Inject]
    private Notifications Notifications { get; set; } = null!;

    // Column widths by header, handed down to the table.
    [Parameter]
    public IReadOnlyDictionary<string, int>? Widths { get; set; }

    // Tells the page that holds the cluster's widths which column changed and how wide it is now.
    [Parameter]
    public EventCallback<ColumnWidth> OnResizeColumn { get; set; }

    public void Dispose()
    {
        // Cancelling before disposing lets pending queries, sends and delays end with
        // OperationCanceledException, which the handlers recognise through
        // IsCancellationRequested.
        _leaving.Cancel();
        _leaving.Dispose();
    }

    protected override Task OnInitializedAsync() => DescribeAsync();

    // A key press on the page goes to the filter bar, once there is one.
    private Task FindAsync(KeyboardEventArgs pressed)
        => _bar?.FindAsync(pressed) ?? Task.CompletedTask;

    // Why the effective configuration was not there, said plainly.
    private string Why(TopicDescriptionRefusal refusal) => refusal.Reason switch
    {
        TopicDescriptionRefusalReason.TimedOut => Text["TopicConfig_TimedOut"],
        _ => Text["TopicConfig_Failed", refusal.Detail],
    };

    private async Task DescribeAsync()
    {
        // Only one read runs at a time. A refresh, retry or post-save reload that arrives during a
        // read is dropped rather than queued, so its reload relies on the read already under way.
        if (_reading)
        {
            return;
        }

        _reading = true;

        try
        {
            // The query stays cancellable: leaving the page must abandon the request in the connection's outbox.
            Task<TopicConfigAnswer> answer = Dispatcher.QueryAsync(
                new DescribeTopicConfig(ConnectionId, Topic), _leaving.Token);

            // A read that returned already never showed a spinner; one still going after the delay is late enough to say so - and then keeps the spinner up for at least the minimum, so a response arriving just after the delay does not flash it.
            // The stale table stays under the spinner.
            await Task.WhenAny(answer, Task.Delay(LoaderDelay, Clock, _leaving.Token));

            // Checking IsCompleted after WhenAny tells which task won. A read already done by the
            // delay skips the spinner entirely, so a fast read causes no extra render.
            if (!answer.IsCompleted)
            {
                _loading = true;
                StateHasChanged();

                // Both waits share _leaving.Token, so leaving the page cancels the minimum spinner
                // time as well as the query. Example: an answer at 250ms keeps the spinner until
                // 200+400 = 600ms.
                await Task.WhenAll(answer, Task.Delay(LoaderMinimum, Clock, _leaving.Token));
            }

            // Awaiting the task again raises its failure or cancellation here. An exception other
            // than cancellation by leaving is not caught in this method and propagates to the
            // caller.
            _answer = await answer;
        }
        catch (OperationCanceledException) when (_leaving.IsCancellationRequested)
        {
            // A question cancelled by leaving this page is left as it was.
        }
        finally
        {
            // Both flags are cleared on every path, including cancellation and failure, so the
            // Refresh button is enabled again and the spinner never stays up after a read ends.
            _reading = false;
            _loading = false;
        }
    }

    // An edit that would erase data sooner waits for the warning; any other is saved.
    private Task CommitAsync(ConfigEdit edit)
    {
        // The value about to be overwritten, as last read.
        string? currentValue = _answer?.Entries?.FirstOrDefault(entry => entry.Name == edit.Name)?.Value;

        // The comparison uses the value as last read. With no answer yet, or no entry by that
        // name, the current value passed in is null.
        if (ConfigRisk.ErasesSooner(edit.Name, currentValue, edit.Value))
        {
            // Nothing is sent yet. The edit is parked here and the warning renders from it, so the
            // change is sent only by ApplyAsync, and KeepConfig discards it.
            _erasing = edit;
            return Task.CompletedTask;
        }

        return SaveAsync(edit);
    }

    private void KeepConfig() => _erasing = null;

    private Task ApplyAsync()
    {
        if (_erasing is not { } edit)
        {
            return Task.CompletedTask;
        }

        // This is cleared before the save starts, so the warning closes and a second click on
        // apply finds nothing to send.
        _erasing = null;
        return SaveAsync(edit);
    }

    private async Task SaveAsync(ConfigEdit edit)
    {
        // Error is cleared on the copy so a failure from an earlier attempt does not show while
        // the new save is pending.
        _edit = edit with { Saving = true, Error = null };
        StateHasChanged();

        AlterTopicConfigAnswer? answer = await AlterAsync(
            new AlterTopicConfig(ConnectionId, Topic, edit.Name, edit.Value, Reset: false));

        // A null answer means the page is being left. The edit is left as it is, because the
        // component is going away.
        if (answer is null)
        {
            return;
        }

        if (answer.IsAltered)
        {
            _edit = null;
            // A success reloads the configuration, so the table shows the broker's resulting
            // effective value rather than the typed text.
            await AlteredAsync(edit.Name);
            return;
        }

        // A refusal keeps the cell open with the typed value and the reason, so the operator can
        // correct it instead of retyping.
        _edit = edit with { Saving = false, Error = Why(answer) };
    }

    // Clears a name's override, so the broker's own default applies.
    // Tombstoning a name that never had one is harmless, so no precondition is needed.
    private async Task ResetAsync(string name)
    {
        AlterTopicConfigAnswer? answer = await AlterAsync(
            new AlterTopicConfig(ConnectionId, Topic, name, Value: null, Reset: true));

        if (answer is null)
        {
            return;
        }

        if (answer.IsAltered)
        {
            await AlteredAsync(name);
            return;
        }

        // Unlike a failed save, a failed reset has no open cell to show the error in, so it is
        // reported as a notification.
        Notifications.Fail(Text["TopicConfig_ResetFailed", name], Why(answer));
    }

    private async Task<AlterTopicConfigAnswer?> AlterAsync(AlterTopicConfig command)
    {
        try
        {
            return await Dispatcher.SendAsync(command, _leaving.Token);
        }
        catch (OperationCanceledException) when (_leaving.IsCancellationRequested)
        {
            // Only cancellation caused by leaving becomes null. Any other cancellation or failure
            // is not caught in this method.
            return null;
        }
    }

    private Task AlteredAsync(string name)
    {
        Notifications.Succeed(Text["TopicConfig_Altered", name]);
        return DescribeAsync();
    }

    // Why an alteration did not happen, said plainly.
    // An answer that names no reason falls back to the general wording.
    private string Why(AlterTopicConfigAnswer? answer)
    {
        if (answer is not null)
        {
            // The checks run in order, and a general refusal takes precedence over a
            // topic-specific one.
            if (answer.Refusal is { } refusal)
            {
                return RefusalMessage.Worded(Refusals, refusal);
            }

            if (answer.Refused is { Reason: TopicRefusalReason.Gone })
            {
                return Text["TopicConfig_TopicGone", Topic];
            }

            if (answer.Refused is { Reason: TopicRefusalReason.ConfigReadOnly })
            {
                return Text["TopicConfig_ReadOnly"];
            }

            if (answer.Refused is { Reason: TopicRefusalReason.ConfigTooLong })
            {
                return Text["TopicConfig_TooLong"];
            }

            // An invalid-config refusal shows the broker's own detail only when it has text. Empty
            // detail falls through to the general wording.
            if (answer.Refused is { Reason: TopicRefusalReason.ConfigInvalid, Detail.Length: > 0 } refused)
            {
                return refused.Detail;
            }
        }

        return Text["TopicConfig_Invalid"];
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "topic-config");
        builder.AddAttribute(2, "hidden", Hidden);
        builder.AddAttribute(3, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, FindAsync));
        builder.AddAttribute(4, CssScope);

        builder.OpenComponent<Toolbar>(5);
        builder.AddComponentParameter(6, "Label", Text["TopicConfig_Toolbar"].Value);
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(toolbar =>
        {
            toolbar.OpenComponent<ToolbarButton>(8);
            toolbar.AddComponentParameter(9, "Label", Text["TopicConfig_Refresh"].Value);
            toolbar.AddComponentParameter(10, "Icon", "general/refresh");
            // The button is disabled during a read, matching the guard in DescribeAsync.
            toolbar.AddComponentParameter(11, "Disabled", _reading);
            toolbar.AddComponentParameter(12, "OnClick", EventCallback.Factory.Create(this, DescribeAsync));
            toolbar.CloseComponent();
            toolbar.AddMarkupContent(13, "\n        ");
            toolbar.OpenComponent<ConfigFilterBar>(14);
            toolbar.AddComponentParameter(15, "Entries", _answer?.Entries);
            toolbar.AddComponentParameter(16, "Scope", ".topic-config");
            toolbar.AddComponentParameter(17, "Value", _filter);
            toolbar.AddComponentParameter(18, "ValueChanged",
                EventCallback.Factory.Create<ConfigFilter>(this, value => _filter = value));
            // The captured reference is what FindAsync forwards key presses to. It is null until
            // the first render.
            toolbar.AddComponentReferenceCapture(19, bar => _bar = (ConfigFilterBar)bar);
            toolbar.CloseComponent();
        }));
        builder.CloseComponent();

        // A refusal banner sits above the body, and any entries from an earlier answer may still
        // render below it.
        if (_answer?.Refusal is { } refusal)
        {
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "topic-config-banner");
            builder.AddAttribute(22, CssScope);

            // Denied and unknown-topic refusals offer no retry, because repeating the read would
            // get the same answer. Other refusals offer Try again.
            if (refusal.Reason == TopicDescriptionRefusalReason.Denied)
            {
                builder.OpenComponent<Banner>(23);
                builder.AddComponentParameter(24, "Kind", BannerKind.Warning);
                builder.AddComponentParameter(25, "Inline", true);
                builder.AddAttribute(26, "ChildContent", (RenderFragment)(banner =>
                    banner.AddContent(27, Text["TopicConfig_Denied", Topic].Value)));
                builder.CloseComponent();
            }
            else if (refusal.Reason == TopicDescriptionRefusalReason.TopicGone)
            {
                builder.OpenComponent<Banner>(28);
                builder.AddComponentParameter(29, "Kind", BannerKind.Error);
                builder.AddComponentParameter(30, "Inline", true);
                builder.AddAttribute(31, "ChildContent", (RenderFragment)(banner =>
                    banner.AddContent(32, Text["TopicConfig_TopicGone", Topic].Value)));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<Banner>(33);
                builder.AddComponentParameter(34, "Kind", BannerKind.Error);
                builder.AddComponentParameter(35, "Inline", true);
                builder.AddComponentParameter(36, "PrimaryAction", Text["TopicConfig_TryAgain"].Value);
                builder.AddComponentParameter(37, "OnPrimaryAction", EventCallback.Factory.Create(this, DescribeAsync));
                builder.AddAttribute(38, "ChildContent", (RenderFragment)(banner =>
                    banner.AddContent(39, Why(refusal))));
                builder.CloseComponent();
            }

            builder.CloseElement();
        }

        builder.OpenElement(40, "div");
        builder.AddAttribute(41, "class", "topic-config-body");
        builder.AddAttribute(42, CssScope);

        // The table renders only when entries exist. On the first slow read, the spinner shows
        // over an empty body.
        if (_answer?.Entries is { } entries)
        {
            builder.OpenComponent<ConfigTable>(43);
            builder.AddComponentParameter(44, "Entries", entries);
            builder.AddComponentParameter(45, "Filter", _filter);
            builder.AddComponentParameter(46, "Label", Text["TopicConfig_Table", Topic].Value);
            // During a reload, the previous rows stay visible but are marked stale under the
            // spinner.
            builder.AddComponentParameter(47, "Stale", _loading);
            builder.AddComponentParameter(48, "Widths", Widths);
            builder.AddComponentParameter(49, "OnResizeColumn", EventCallback.Factory.Create(this, OnResizeColumn));
            builder.AddComponentParameter(50, "OnCommit", EventCallback.Factory.Create<ConfigEdit>(this, CommitAsync));
            builder.AddComponentParameter(51, "OnReset", EventCallback.Factory.Create<string>(this, ResetAsync));
            builder.AddComponentParameter(52, "Edit", _edit);
            builder.AddComponentParameter(53, "EditChanged",
                EventCallback.Factory.Create<ConfigEdit>(this, value => _edit = value));
            builder.CloseComponent();
        }

        if (_loading)
        {
            builder.OpenElement(54, "div");
            builder.AddAttribute(55, "class", "topic-config-loading");
            builder.AddAttribute(56, CssScope);
            builder.OpenComponent<Loader>(57);
            builder.CloseComponent();
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();

        // The warning renders outside the page's div, so it is not covered by the hidden attribute
        // or the scoped styles.
        if (_erasing is { } erasing)
        {
            builder.OpenComponent<Alert>(58);
            builder.AddComponentParameter(59, "Kind", AlertKind.Warning);
            builder.AddComponentParameter(60, "Title", Text["TopicConfig_EraseTitle", erasing.Name].Value);
            // Dismissing the warning without choosing has the same effect as choosing to keep the
            // value.
            builder.AddComponentParameter(61, "OnCancel", EventCallback.Factory.Create(this, KeepConfig));
            builder.AddAttribute(62, "ChildContent", (RenderFragment)(alert =>
                alert.AddContent(63, Text["TopicConfig_EraseText", Topic].Value)));
            builder.AddAttribute(64, "Buttons", (RenderFragment)(buttons =>
            {
                buttons.OpenComponent<Button>(65);
                buttons.AddComponentParameter(66, "OnClick", EventCallback.Factory.Create(this, KeepConfig));
                buttons.AddAttribute(67, "ChildContent", (RenderFragment)(label =>
                    label.AddContent(68, Text["TopicConfig_EraseCancel"].Value)));
                buttons.CloseComponent();
                buttons.AddMarkupContent(69, "\n            ");
                buttons.OpenComponent<Button>(70);
                buttons.AddComponentParameter(71, "Variant", ButtonVariant.Primary);
                buttons.AddComponentParameter(72, "OnClick", EventCallback.Factory.Create(this, ApplyAsync));
                buttons.AddAttribute(73, "ChildContent", (RenderFragment)(label =>
                    label.AddContent(74, Text["TopicConfig_EraseApply"].Value)));
                buttons.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
