using BriroTor.Contracts.Messages;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;

namespace BriroTor.Ui.Components.Messages;

/// <summary>
/// The reading of one message: its identity, its headers, its key and its value. It reads what it
/// was given and it is not told what a value means, so it never parses a value, never formats one,
/// never decides what to do with one.
/// </summary>
public sealed partial class MessageView : ComponentBase
{
    /// <summary>
    /// How a timestamp is *displayed*, fixed here on every reading so the same clock shows the same
    /// digits whatever the machine's own culture formats time as. Millisecond resolution.
    /// </summary>
    private const string TimestampFormat = "yyyy-MM-dd HH:mm:ss.fff";

    // Keeps two instances of this component on one page from sharing a heading, so aria-labelledby
    // always names the heading it is meant to.
    private readonly string _id = $"message-view-{Guid.NewGuid():N}";

    /// <summary>The topic, named when the message cannot be.</summary>
    [Parameter, EditorRequired] public required string Topic { get; set; }

    /// <summary>What the message was found to be; null while there is nothing to show.</summary>
    [Parameter] public MessageDetail? Message { get; set; }

    /// <summary>Why the message could not be read, when nothing in it is trustworthy.</summary>
    [Parameter] public MessageRefusal? Refusal { get; set; }

    /// <summary>True while a reading is in flight, keeping the reload button from being pressed again.</summary>
    [Parameter] public bool Reading { get; set; }

    /// <summary>
    /// True while the view is loading: a message still on screen is marked stale and a loader is
    /// shown over the body. Defaults off.
    /// </summary>
    [Parameter] public bool Loading { get; set; }

    /// <summary>Reads the message again from the log.</summary>
    [Parameter] public EventCallback OnReload { get; set; }

    // So a header's key and its value, and a message's key and its value, are never the same word
    // twice on one screen.
    [Inject] private IStringLocalizer<MessageView> Text { get; set; } = null!;

    // The time zone a timestamp is shown in comes from the injected TimeProvider rather than from
    // the machine's zone directly.
    [Inject] private TimeProvider Clock { get; set; } = null!;

    /// <summary>The class a value takes when it must read as secondary, kept in one place so the key and
    /// every header show it the same way.</summary>
    private static string? SecondaryClass(BodyView body)
        => body.Kind is BodyViewKind.Null or BodyViewKind.Empty ? "message-view-secondary" : null;

    /// <summary>The whole of a body that is not its first line, so a pointer can reveal it.</summary>
    private static string? Whole(BodyView body)
        => body.Kind is BodyViewKind.Null or BodyViewKind.Empty ? null : body.Text;

    /// <summary>
    /// Shows only the first line of a key or header value; the full text goes in the title so a
    /// pointer can reveal it. Split with a limit of 2 stops after the first newline, so a long
    /// value is not split in full. TrimEnd('\r') drops the carriage return a CRLF ending leaves, so
    /// "a\r\nb" shows "a". Null and empty get localized words instead, so an empty string still has
    /// something visible in the cell.
    /// </summary>
    private string FirstLine(BodyView body) => body.Kind switch
    {
        BodyViewKind.Null => Text["MessageView_Null"],
        BodyViewKind.Empty => Text["MessageView_Empty"],
        _ => body.Text.Split('\n', 2)[0].TrimEnd('\r'),
    };

    /// <summary>A timestamp converted to the clock's local time zone and written in the fixed format.</summary>
    private string Shown(DateTimeOffset? timestamp)
        => timestamp is null
            ? string.Empty
            : TimeZoneInfo.ConvertTime(timestamp.Value, Clock.LocalTimeZone)
                .ToString(TimestampFormat, System.Globalization.CultureInfo.InvariantCulture);

    /// <summary>What the clock a timestamp was read off the message against, so a timestamp is never
    /// mistaken for the moment it was written.</summary>
    private string TimestampKindOf(MessageTimestampKind kind) => kind switch
    {
        MessageTimestampKind.Created => Text["MessageView_Created"],
        MessageTimestampKind.Logged => Text["MessageView_Logged"],
        _ => Text["MessageView_Unavailable"],
    };

    /// <summary>
    /// A timeout has its own message and carries no detail. Any other reason that reaches here
    /// shows the refusal's detail inside the localized text. Gone and Denied never come here,
    /// because the markup gives them warning banners without a retry action. Only this error banner
    /// offers to try again.
    /// </summary>
    private string Why(MessageRefusal refusal) => refusal.Reason == MessageRefusalReason.TimedOut
        ? Text["MessageView_TimedOut"]
        : Text["MessageView_Failed", [refusal.Detail]];
}
