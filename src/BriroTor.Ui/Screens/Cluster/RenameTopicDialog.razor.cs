namespace BriroTor.Ui.Screens.Cluster;

using Jalronor.Sdk.Application.Dispatching;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using BriroTor.Application.Topics;
using BriroTor.Contracts.Clusters;
using BriroTor.Contracts.Topics;
using BriroTor.Ui.Components.Connections;
using BriroTor.Ui.Components.Feedback;
using BriroTor.Ui.Components.Forms;
using BriroTor.Ui.Components.Overlays;
using BriroTor.Ui.Primitives.Actions;
using BriroTor.Ui.Primitives.Feedback;
using BriroTor.Ui.Primitives.Inputs;

/// <summary>Renames a topic the only way a cluster allows: by copying it into a topic under the new name and, when asked, deleting the source. A source that uses log append time gets a hint beside the name.</summary>
public sealed partial class RenameTopicDialog : IDisposable
{
    /// <summary>
    /// Compared by exact name; the value is matched ordinally, so a value in any other letter case
    /// does not raise the hint.
    /// </summary>
    private const string TimestampTypeEntry = "message.timestamp.type";
    private const string LogAppendTime = "LogAppendTime";

    /// <summary>Exactly two choices, shown with a <see cref="SegmentedControl{TValue}"/>: keep the source, or delete it.</summary>
    private static readonly IReadOnlyList<bool> TheChoices = [false, true];

    /// <summary>
    /// A fresh Guid per instance keeps the ids of the name field and the choice label unique when
    /// more than one dialog is on the page, so labels point at their own inputs.
    /// </summary>
    private readonly string _id = $"rename-topic-{Guid.NewGuid():N}";
    private readonly CancellationTokenSource _leaving = new();

    private string _name = string.Empty;
    private long? _messages;
    private bool _logAppendTime;
    private bool _deleteSource;

    private bool _copying;

    // A Stop the user asked for, as distinct from the token this page is torn down on (_leaving): one is "I stopped this", the other "the operator left the screen", and they end in different words.
    private bool _stopping;

    private CancellationTokenSource? _stop;
    private CopyTopicProgress? _progress;
    private TopicRefusal? _refused;
    private string? _refusal;

    // A refusal of the name puts the caret back on the field; any other refusal is shown in the footer.
    private TextField? _nameField;
    private bool _focusName;

    [Parameter, EditorRequired] public required Guid ConnectionId { get; set; }

    [Parameter, EditorRequired] public required string Topic { get; set; }

    /// <summary>Names what the run made, so the caller can repoint what it was showing at it.</summary>
    [Parameter] public EventCallback<TopicRename> OnRenamed { get; set; }

    /// <summary>True when it ended with a copy on disk; false when the user let it go.</summary>
    [Parameter] public EventCallback<bool> OnClose { get; set; }

    [Inject] private IDispatcher Dispatcher { get; set; } = null!;
    [Inject] private IStringLocalizer<RenameTopicDialog> Text { get; set; } = null!;
    [Inject] private IStringLocalizer<RefusalMessage> Refusals { get; set; } = null!;
    [Inject] private Notifications Notifications { get; set; } = null!;

    private string TheName => $"{_id}-name";
    private string TheChoice => $"{_id}-after";

    public void Dispose()
    {
        _leaving.Cancel();
        _leaving.Dispose();
    }

    /// <summary>Reads the source's partitions and then its config. The name starts as the source's own; a source that is not there closes the dialog, and a source that uses log append time is remembered for the hint.</summary>
    protected override async Task OnInitializedAsync()
    {
        _name = Topic;
        var leaving = _leaving.Token;

        TopicPartitionsAnswer partitions;
        TopicConfigAnswer config;

        try
        {
            partitions = await Dispatcher.QueryAsync(new DescribeTopicPartitions(ConnectionId, Topic), leaving);

            if (partitions.Partitions is null)
            {
                // Nothing on disk to rename — it never was, or it is gone already.
                Notifications.Fail(Text["RenameTopicDialog_Failed", Topic], Why(partitions.Refusal));
                // The dialog has never been shown at this point, so closing it with false tells
                // the caller nothing was copied.
                await OnClose.InvokeAsync(false);
                return;
            }

            config = await Dispatcher.QueryAsync(new DescribeTopicConfig(ConnectionId, Topic), leaving);
        }
        catch (OperationCanceledException) when (leaving.IsCancellationRequested)
        {
            // The screen is going away; closing or notifying now would reach a component that is
            // being disposed.
            return;
        }

        // A missing entry list counts as false: "is true" turns a null from the conditional access
        // into false instead of a nullable bool.
        _logAppendTime = config.Entries?.Any(entry => entry.Name == TimestampTypeEntry && string.Equals(entry.Value, LogAppendTime, StringComparison.Ordinal)) is true;
        // Set last, and only once both reads succeeded: the markup renders nothing until _messages
        // has a value, so a failed or abandoned read leaves the dialog empty.
        _messages = partitions.Messages;
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (_focusName && _nameField is not null)
        {
            // Cleared before awaiting, so a render that happens while focus is pending does not
            // focus the field a second time.
            _focusName = false;

            await _nameField.FocusAsync();
        }
    }

    /// <summary>How much of the topic is across, by messages; a topic with no messages is nothing until the copy has ended and all of it after.</summary>
    private static double PartOf(CopyTopicProgress progress) =>
        progress.Total is 0 ? progress.State is CopyState.Copied ? 1 : 0 : (double)progress.Copied / progress.Total;

    /// <summary>With the grouping separators of the user's own culture.</summary>
    private static string Counted(long messages) => messages.ToString("N0", System.Globalization.CultureInfo.CurrentCulture);

    /// <summary>A choice's own words: the renders of the two answers differ only in what happens to the original.</summary>
    private string NameOf(bool delete) => delete ? Text["RenameTopicDialog_Delete"] : Text["RenameTopicDialog_Keep"];

    /// <summary>What the copy is about to move, with its own words for a single message.</summary>
    private string BannerOf(long messages) =>
        messages == 1
            ? Text["RenameTopicDialog_BannerOne", _name]
            : Text["RenameTopicDialog_Banner", _name, Counted(messages)];

    /// <summary>What the server said about the name, in words; a reason without words of its own shows its detail, and no refusal shows nothing.</summary>
    private string? ErrorOf(TopicRefusal? refusal) => refusal?.Reason switch
    {
        null => null,
        TopicRefusalReason.NameRequired => Text["RenameTopicDialog_NameRequired"],
        TopicRefusalReason.NameTooLong => Text["RenameTopicDialog_NameTooLong"],
        TopicRefusalReason.NameInvalid => Text["RenameTopicDialog_NameInvalid"],
        TopicRefusalReason.NameReserved => Text["RenameTopicDialog_NameReserved"],
        TopicRefusalReason.AlreadyExists => Text["RenameTopicDialog_AlreadyExists", _name],
        TopicRefusalReason.Collides => Text["RenameTopicDialog_Collides", _name, refusal.Detail],
        _ => refusal.Detail,
    };

    /// <summary>Why a copy ended short, in words: a cluster refusal in its own words, a topic refusal by its reason or its detail, and a plain refusal otherwise.</summary>
    private string Why(CopyTopicProgress? step)
    {
        if (step is not null)
        {
            if (step.Refusal is not null)
            {
                return RefusalMessage.Worded(Refusals, step.Refusal);
            }

            switch (step.Refused)
            {
                case { Reason: TopicRefusalReason.Gone }:
                    return Text["RenameTopicDialog_Gone", Topic];
                case { Reason: TopicRefusalReason.Internal }:
                    return Text["RenameTopicDialog_Internal"];
                // A detail is used only when it is non-empty; a null or empty detail falls through
                // to the general refusal text.
                case { Detail: { Length: > 0 } detail }:
                    return detail;
            }
        }

        return Text["RenameTopicDialog_Refused"];
    }

    /// <summary>Why the topic could not be read, in words: gone, or the record's own detail while it has one.</summary>
    private string Why(TopicDescriptionRefusal? refusal) => refusal switch
    {
        { Reason: TopicDescriptionRefusalReason.TopicGone } => Text["RenameTopicDialog_Gone", Topic],
        { Detail: { Length: > 0 } detail } => detail,
        _ => null!,
    };

    /// <summary>Typing again is the answer to being asked again: a refusal stands only while the text it was given still stands.</summary>
    private void Type(string value)
    {
        _name = value;
        _refused = null;
        _refusal = null;
    }

    /// <summary>Closes the dialog, unless a copy is under way.</summary>
    private Task CancelAsync()
    {
        if (!_copying)
        {
            return OnClose.InvokeAsync(false);
        }

        return Task.CompletedTask;
    }

    private void Stop()
    {
        _stopping = true;
        _stop?.Cancel();
    }

    private async Task RenameAsync()
    {
        // Guards against a second submit, for example Enter pressed while the first run is still
        // starting.
        if (_copying)
        {
            return;
        }

        _copying = true;
        _refused = null;
        _refusal = null;

        // Linked to _leaving, so tearing down the screen also ends the stream, while Stop cancels
        // only this run.
        using var stop = CancellationTokenSource.CreateLinkedTokenSource(_leaving.Token);

        // Exposed for Stop, which the progress bar raises; cleared in finally, so a late Stop
        // after the run cancels nothing.
        _stop = stop;

        // A run ends one of four ways: ended, refused, stopped by the user, or torn down with the screen; the tokens tell the last two apart.
        try
        {
            await foreach (var step in Dispatcher.Stream(new CopyTopic(ConnectionId, Topic, _name, _deleteSource), stop.Token))
            {
                switch (step.State)
                {
                    case CopyState.Copying:
                        _progress = step;
                        StateHasChanged();
                        break;
                    case CopyState.Copied:
                        await EndedAsync(step);
                        return;
                    case CopyState.Refused:
                        // Refused before a single message had moved — no progress to show, so it is still this dialog's to show, on a field where it can be corrected.
                        if (_progress is null)
                        {
                            Refused(step);
                            return;
                        }

                        Notifications.Fail(Text["RenameTopicDialog_Failed", Topic], Why(step));
                        // True because part of the copy may already be in the target topic, so the
                        // caller should treat it as existing.
                        await OnClose.InvokeAsync(true);
                        return;
                }
            }
        }
        catch (OperationCanceledException) when (_leaving.IsCancellationRequested)
        {
            // Leaving the screen — nothing to report and nothing left to do.
            return;
        }
        catch (OperationCanceledException) when (stop.IsCancellationRequested)
        {
            // The stop token is already cancelled, so the count is read under _leaving alone.
            var copied = await CopiedIntoAsync(_progress?.Copied ?? 0);

            // Stopped by the user: the notice gives how much was copied against the total, and
            // names both topics, since the target now holds a partial copy.
            Notifications.Fail(
                Text["RenameTopicDialog_Stopped", Topic],
                Text["RenameTopicDialog_StoppedText", Counted(copied), Counted(_progress?.Total ?? 0), _name, Topic]);
            await OnClose.InvokeAsync(true);
        }
        finally
        {
            _stop = null;
            _copying = false;
        }
    }

    /// <summary>How much of a stopped copy is on disk: read from the new topic, since the last progress may lag behind it; the last count stands when the topic cannot be read.</summary>
    private async Task<long> CopiedIntoAsync(long counted)
    {
        try
        {
            var partitions = await Dispatcher.QueryAsync(new DescribeTopicPartitions(ConnectionId, _name), _leaving.Token);

            // A target that cannot be described keeps the last streamed count rather than
            // reporting zero.
            return partitions.Partitions is null ? counted : partitions.Messages;
        }
        catch (OperationCanceledException) when (_leaving.IsCancellationRequested)
        {
            return counted;
        }
    }

    /// <summary>Refused before anything was copied: a name problem goes back onto the field to type again (_refused); any other reason goes to the footer in words.</summary>
    private void Refused(CopyTopicProgress step)
    {
        switch (step)
        {
            // Only a refusal of the Name field stays on the field; refusals of other fields and
            // cluster refusals go to the footer.
            case { Refused: { Field: TopicField.Name } refused }:
                _refused = refused;
                _focusName = true;
                break;
            default:
                _refusal = Why(step);
                break;
        }
    }

    private async Task EndedAsync(CopyTopicProgress copied)
    {
        if (copied.SourceDeleted)
        {
            Notifications.Succeed(Text["RenameTopicDialog_Renamed", Topic, _name]);
        }
        else if (_deleteSource)
        {
            Notifications.Fail(Text["RenameTopicDialog_NotDeleted", Topic, _name], Why(copied));
        }
        else
        {
            Notifications.Succeed(Text["RenameTopicDialog_Copied", Topic, _name]);
        }

        // Raised for each of the three outcomes; SourceDeleted tells the caller whether the old
        // name is still there.
        await OnRenamed.InvokeAsync(new TopicRename { Source = Topic, Target = _name, SourceDeleted = copied.SourceDeleted });
    }
}
