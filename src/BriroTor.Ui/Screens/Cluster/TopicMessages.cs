/*
 * Blazor panel that reads one page of a topic's messages through the dispatcher and shows it as a
 * table with banners, an empty note, a loader and page buttons. A read starts on initialization,
 * on a new limit, on Ctrl or Cmd+Enter in the value field, on Try again, Back to start or Next
 * page, and when the parent passes a new written message while the start is Latest. Every read
 * goes through RunAsync, which numbers it, blocks further reads while it runs, and passes the
 * answer to Apply, whose fields the render tree then draws. A read requested while another runs is
 * dropped, except a pending write, which is read after the current read ends. Disposal cancels the
 * shared token that the query and both loader delays observe.
 */
using System.Globalization;
using Jalronor.Sdk.Application.Dispatching;
using Jalronor.Sdk.Application.Queries;
using BriroTor.Application.Messages;
using BriroTor.Contracts.Messages;
using BriroTor.Ui.Components.Feedback;
using BriroTor.Ui.Components.Messages;
using BriroTor.Ui.Components.Shell;
using BriroTor.Ui.Primitives.Actions;
using BriroTor.Ui.Primitives.Feedback;
using BriroTor.Ui.Primitives.Inputs;
using BriroTor.Ui.Primitives.Tables;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

namespace BriroTor.Ui.Screens.Cluster;

/// <summary>
/// Панель просмотра сообщений топика: тулбар выбора раздела, старта и лимита,
/// таблица прочитанной страницы и постраничная навигация.
/// <para>
/// Переключение просмотра только прячет панель (<see cref="Hidden" />) — текст,
/// страница и выбранное сообщение сохраняются. Чтение повторяется только по
/// действию (Go / Next / Back to start), без live-обновления.
/// </para>
/// </summary>
public sealed partial class TopicMessages : ComponentBase, IDisposable
{
    /// <summary>
    /// Сколько ждать ответа до показа <see cref="Loader" />: быстрый ответ
    /// обгоняет задержку, и лоадер не мелькает.
    /// </summary>
    public static readonly TimeSpan LoaderDelay = TimeSpan.FromMilliseconds(200);

    /// <summary>
    /// Сколько лоадер остаётся видимым после появления, чтобы не исчезать
    /// сразу же.
    /// </summary>
    public static readonly TimeSpan LoaderMinimum = TimeSpan.FromMilliseconds(400);

    /// <summary>
    /// Ключ пункта «все разделы» в выборе раздела; остальные ключи — номера
    /// разделов топика.
    /// </summary>
    private const string AllPartitions = "all";

    /// <summary>
    /// Attribute name put on each element this render tree opens itself, tying those elements to
    /// style rules scoped to this component.
    /// </summary>
    private const string Scope = "b-c9kvp7expc";

    /// <summary>
    /// Cancelled in Dispose; its token goes to the dispatcher query and both loader delays, so
    /// leaving the panel ends them all.
    /// </summary>
    private readonly CancellationTokenSource _leaving = new();

    /// <summary>
    /// Toolbar settings: partition key (AllPartitions or a number in the current culture), start
    /// kind, typed offset or timestamp text, and page size; of these only a new limit reads at
    /// once.
    /// </summary>
    private string _partition = AllPartitions;
    private ReadFrom _from;
    private string _value = string.Empty;
    private int _limit = ReadLimits.Default;

    /// <summary>
    /// Why the typed value was refused; cleared on typing or on choosing a start, and turned into
    /// field text by InvalidText.
    /// </summary>
    private MessageRefusalReason? _invalid;
    private TextField? _field;
    /// <summary>
    /// Set when a read is refused for its value, so OnAfterRenderAsync focuses the field after the
    /// next render, when the field reference exists.
    /// </summary>
    private bool _focusField;

    // Номер текущего чтения: лоадер и его сброс относятся только к своему чтению.
    private int _turn;

    // Идёт чтение: тулбар блокируется, прежняя страница остаётся; лоадер виден
    // после LoaderDelay и держится не меньше LoaderMinimum.
    private bool _reading;
    private bool _loading;

    /// <summary>
    /// Stays null until the first answer arrives, which also keeps the page bar hidden.
    /// </summary>
    private IReadOnlyList<MessageRow>? _messages;
    /// <summary>
    /// Query that produced the shown page, stored without its cursor and reused by Next page.
    /// </summary>
    private ReadMessages? _shown;
    private int _page = 1;
    /// <summary>
    /// Cursor for the next page; null on the last page and after any setting change.
    /// </summary>
    private string? _next;
    /// <summary>
    /// True only when the answer had messages and no cursor.
    /// </summary>
    private bool _ended;
    /// <summary>
    /// Start kind of the shown page, not of the toolbar; it picks the empty-page text.
    /// </summary>
    private ReadFrom _readFrom;

    /// <summary>
    /// Refusal from the last answer; null when it succeeded.
    /// </summary>
    private MessageRefusal? _refusal;

    /// <summary>
    /// Last Purged counter value seen; a different value sets _purged, which shows the banner until
    /// the next read starts.
    /// </summary>
    private int _purgedSeen;
    private bool _purged;

    /// <summary>
    /// Последнее записанное сообщение, о котором сообщил редактор. Новая запись
    /// при старте Latest читается заново, и сообщение отмечается в таблице.
    /// </summary>
    private ProducedMessage? _written;
    /// <summary>
    /// Write still to be read because the panel was hidden or busy when it arrived.
    /// </summary>
    private ProducedMessage? _pending;
    /// <summary>
    /// Partition and offset of the write the last write-triggered read was for, passed to the table
    /// as the chosen row; other reads leave it as it was.
    /// </summary>
    private (int Partition, long Offset)? _chosen;

    [Parameter]
    [EditorRequired]
    public required Guid ConnectionId { get; set; }

    [Parameter]
    [EditorRequired]
    public required string Topic { get; set; }

    [Parameter]
    [EditorRequired]
    public required int PartitionCount { get; set; }

    [Parameter]
    [EditorRequired]
    public required string Id { get; set; }

    [Parameter]
    public bool Hidden { get; set; }

    [Parameter]
    public bool Internal { get; set; }

    [Parameter]
    public EventCallback OnProduce { get; set; }

    [Parameter]
    public ProducedMessage? Written { get; set; }

    [Parameter]
    public int Purged { get; set; }

    [Parameter]
    public EventCallback<MessageRow> OnOpenMessage { get; set; }

    [Parameter]
    public IReadOnlyDictionary<string, int>? Widths { get; set; }

    [Parameter]
    public EventCallback<ColumnWidth> OnResizeColumn { get; set; }

    [Inject]
    private IDispatcher Dispatcher { get; set; } = default!;

    [Inject]
    private TimeProvider Clock { get; set; } = default!;

    [Inject]
    private IStringLocalizer<TopicMessages> Text { get; set; } = default!;

    /// <summary>
    /// The all item first, then one per partition from 0 to PartitionCount - 1; with PartitionCount
    /// 3 the keys are all, 0, 1, 2.
    /// </summary>
    private IReadOnlyList<ToolbarDropdownOption> Partitions =>
        [
            new() { Key = AllPartitions, Text = Text["TopicMessages_AllPartitions"] },
            .. Enumerable.Range(0, PartitionCount).Select(partition =>
            {
                // Formatted with the current culture, and ReadAsync parses it back with the same
                // culture.
                var key = partition.ToString(CultureInfo.CurrentCulture);
                return new ToolbarDropdownOption { Key = key, Text = key };
            }),
        ];

    /// <summary>
    /// Keys are ReadFrom member names, which ChooseStart parses back with Enum.Parse.
    /// </summary>
    private IReadOnlyList<ToolbarDropdownOption> Starts =>
        [
            new() { Key = nameof(ReadFrom.Latest), Text = Text["TopicMessages_Latest"] },
            new() { Key = nameof(ReadFrom.Earliest), Text = Text["TopicMessages_Earliest"] },
            new() { Key = nameof(ReadFrom.Offset), Text = Text["TopicMessages_Offset"] },
            new() { Key = nameof(ReadFrom.Timestamp), Text = Text["TopicMessages_Timestamp"] },
        ];

    /// <summary>
    /// Keys use the invariant culture for ChooseLimitAsync to parse; only the shown text uses the
    /// current culture's N0 grouping, so 1000 may show as 1,000.
    /// </summary>
    private static IReadOnlyList<ToolbarDropdownOption> Limits =>
        [
            .. ReadLimits.All.Select(limit => new ToolbarDropdownOption
            {
                Key = limit.ToString(CultureInfo.InvariantCulture),
                Text = limit.ToString("N0", CultureInfo.CurrentCulture),
            }),
        ];

    /// <summary>
    /// Сколько сообщений показано (0 до первого ответа) и какая страница; одно и
    /// много сообщений — отдельными строками локализации.
    /// </summary>
    private string Counted
    {
        get
        {
            var count = _messages?.Count ?? 0;
            // Zero takes the many form, so no answer yet or an empty page reads as count 0.
            var rows = count == 1
                ? Text["TopicMessages_CountOne"]
                : Text["TopicMessages_CountMany", count];
            return Text["TopicMessages_Page", _page, rows];
        }
    }

    /// <summary>
    /// Id подсказки конца набора — описывает кнопку «Next page» через
    /// <c>aria-describedby</c>.
    /// </summary>
    private string EndId => Id + "-end";

    /// <summary>
    /// Only offset and timestamp refusals have field text; any other reason, or none, shows no
    /// error.
    /// </summary>
    private string? InvalidText => _invalid switch
    {
        MessageRefusalReason.OffsetInvalid => Text["TopicMessages_OffsetInvalid"],
        MessageRefusalReason.TimestampInvalid => Text["TopicMessages_TimestampInvalid"],
        _ => null,
    };

    /// <summary>
    /// Отменяет идущее чтение и таймеры лоадера при уходе панели.
    /// </summary>
    public void Dispose()
    {
        // Cancellation comes first so the running query and delays end; RunAsync swallows the
        // resulting exception only when this source was cancelled.
        _leaving.Cancel();
        _leaving.Dispose();
    }

    protected override Task OnInitializedAsync()
    {
        // Current Written and Purged become the baseline, so values present at start neither
        // reread nor show the purge banner.
        _written = Written;
        _purgedSeen = Purged;
        // First read with the initial settings: all partitions and the default limit.
        return ReadAsync();
    }

    /// <summary>
    /// Очистка топика показывает баннер; новая запись при старте Latest читается
    /// заново, как только панель видима и не занята чтением.
    /// </summary>
    protected override Task OnParametersSetAsync()
    {
        // Purged works as a counter, so each new purge shows the banner again even after a read
        // hid it.
        if (Purged != _purgedSeen)
        {
            _purgedSeen = Purged;
            _purged = true;
        }

        // A new write is found by reference; a new object with equal data still counts as new.
        if (!ReferenceEquals(Written, _written))
        {
            _written = Written;
            // Only a Latest start can show the new message on its first page; other starts drop
            // it, and a newer write replaces an older pending one.
            _pending = _from == ReadFrom.Latest ? Written : null;
        }

        return ReadPendingAsync();
    }

    private Task ReadPendingAsync()
    {
        // While hidden or busy the pending write is kept; it is read when parameters arrive with
        // the panel visible, or after the running read ends.
        if (_pending is not { } written || Hidden || _reading)
        {
            return Task.CompletedTask;
        }

        // Cleared before reading so a later call does not read the same write twice.
        _pending = null;
        return ReadAsync(written);
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (_focusField && _field is not null)
        {
            // Cleared before the await so a render during focusing does not focus again.
            _focusField = false;
            await _field.FocusAsync();
        }
    }

    private void ChoosePartition(string key)
    {
        // A new partition drops the cursor, so Next page stays disabled until a fresh read, while
        // the shown page stays.
        if (key != _partition)
        {
            Forget();
        }

        _partition = key;
    }

    private Task ChooseLimitAsync(string key)
    {
        var limit = int.Parse(key, CultureInfo.InvariantCulture);
        // Keys come from Limits; choosing the current limit again does nothing.
        if (limit == _limit)
        {
            return Task.CompletedTask;
        }

        _limit = limit;
        Forget();
        return ReadAsync();
    }

    /// <summary>
    /// Clears the cursor and end mark of the shown page, which no longer matches the settings.
    /// </summary>
    private void Forget()
    {
        _next = null;
        _ended = false;
    }

    private void ChooseStart(string key)
    {
        // Choosing the same start keeps the typed value but still clears the field error.
        var from = Enum.Parse<ReadFrom>(key);
        if (from != _from)
        {
            // Введённое значение не переносится на другой старт: смещение — не время.
            _value = string.Empty;
            Forget();
        }

        _from = from;
        _invalid = null;
    }

    private void Type(string value)
    {
        _value = value;
        _invalid = null;
    }

    private Task PressInFieldAsync(KeyboardEventArgs? pressed)
    {
        // Only Enter with Ctrl or Cmd reads; plain Enter does nothing here.
        if (pressed is { Key: "Enter", MetaKey: true } or { Key: "Enter", CtrlKey: true })
        {
            return ReadAsync();
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// A timeout has its own text; any other reason shows the refusal detail inside the generic
    /// failure text.
    /// </summary>
    private string Why(MessageRefusal refusal) => refusal.Reason switch
    {
        MessageRefusalReason.TimedOut => Text["TopicMessages_TimedOut"],
        _ => Text["TopicMessages_Failed", refusal.Detail],
    };

    /// <summary>
    /// Reads the first page with the current toolbar settings; Back to start and Try again use it
    /// too.
    /// </summary>
    private Task ReadAsync() => ReadAsync(null);

    /// <summary>
    /// Прочесть с текущих настроек, если чтение не идёт. Неверное значение
    /// смещения или времени в запрос не попадает: поле получает ошибку и фокус.
    /// </summary>
    private Task ReadAsync(ProducedMessage? written)
    {
        // A running read wins: this call is dropped, not queued.
        if (_reading)
        {
            return Task.CompletedTask;
        }

        // Latest and Earliest send no value, so leftover text in the field cannot refuse them.
        string? value = _from is ReadFrom.Offset or ReadFrom.Timestamp ? _value : null;
        // On refusal nothing is sent and the shown page stays as it is.
        if (ReadStartText.Refusal(_from, value) is { } invalid)
        {
            _invalid = invalid;
            _focusField = true;
            return Task.CompletedTask;
        }

        // Null asks the query for all partitions.
        int? partition = _partition == AllPartitions
            ? null
            : int.Parse(_partition, CultureInfo.CurrentCulture);

        // Continue null asks for the first page.
        return RunAsync(
            new ReadMessages(ConnectionId, Topic, partition, _from, value, _limit, null),
            written);
    }

    /// <summary>
    /// Следующая страница того же запроса по курсору прежней страницы; на
    /// последней странице ничего не делает.
    /// </summary>
    private Task ReadNextAsync()
    {
        if (!_reading && _shown is not null && _next is not null)
        {
            // Same query as the shown page with only the cursor changed, so toolbar edits made
            // since do not affect it.
            return RunAsync(_shown with { Continue = _next }, null);
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Выполнить чтение: прежняя страница остаётся, а лоадер появляется, только
    /// если ответ дольше <see cref="LoaderDelay" />, и держится не меньше
    /// <see cref="LoaderMinimum" />.
    /// </summary>
    private async Task RunAsync(ReadMessages query, ProducedMessage? written)
    {
        // Each read takes a new number; the loader and the flag reset below act only while their
        // read is still the latest.
        var turn = ++_turn;
        _reading = true;
        // Any read hides the purge banner.
        _purged = false;
        try
        {
            var answer = Dispatcher.QueryAsync<MessagesAnswer>(query, _leaving.Token);
            // Waits for the answer or the 200 ms delay on the injected clock. Example: an answer
            // at 150 ms shows no loader; one at 250 ms shows it at 200 ms and keeps it until 600
            // ms, as the 400 ms minimum counts from its appearance.
            await Task.WhenAny(
                answer,
                Task.Delay(LoaderDelay, Clock, _leaving.Token));
            if (!answer.IsCompleted && turn == _turn)
            {
                _loading = true;
                // Render now so the loader and the stale table show while the answer is pending.
                StateHasChanged();
                await Task.WhenAll(
                    answer,
                    Task.Delay(LoaderMinimum, Clock, _leaving.Token));
            }

            // The answer is complete by now; awaiting it raises any failure it holds.
            Apply(await answer, query);
            if (written is not null)
            {
                // Marked only after the read succeeds, so the table highlights the written row.
                _chosen = (written.Partition, written.Offset);
            }
        }
        catch (OperationCanceledException) when (_leaving.IsCancellationRequested)
        {
            // Уход панели обрывает чтение — показывать некому.
        }
        finally
        {
            // Runs also on cancellation, so the toolbar unlocks unless a newer read owns the
            // flags.
            if (turn == _turn)
            {
                _reading = false;
                _loading = false;
            }
        }

        // Запись, пришедшая во время чтения, читается после него.
        if (_pending is not null && !_reading && !_leaving.IsCancellationRequested)
        {
            // Render the finished read first, then read the write that arrived meanwhile.
            StateHasChanged();
            await ReadPendingAsync();
        }
    }

    private void Apply(MessagesAnswer answer, ReadMessages query)
    {
        _refusal = answer.Refusal;
        _messages = answer.Messages;
        _page = answer.Page;
        _next = answer.Next;
        // A refused answer with no messages is not the end of the set, so no end hint shows for
        // it.
        _ended = answer.Messages is not null && answer.Next is null;
        _readFrom = query.From;
        // Stored without the cursor so ReadNextAsync can add the next one to the original query.
        _shown = query with { Continue = null };
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "topic-messages");
        // Hidden only sets the HTML attribute; the panel stays rendered, so its state survives and
        // a running read still finishes.
        builder.AddAttribute(2, "hidden", Hidden);
        builder.AddAttribute(3, Scope);
        builder.OpenComponent<Toolbar>(4);
        builder.AddComponentParameter(5, "Label", Text["TopicMessages_Toolbar"].Value);
        builder.AddAttribute(6, "ChildContent", (RenderFragment)ToolbarContent);
        builder.CloseComponent();

        if (_purged)
        {
            builder.OpenElement(54, "div");
            builder.AddAttribute(55, "class", "topic-messages-banner topic-messages-purged");
            builder.AddAttribute(56, Scope);
            builder.OpenComponent<Banner>(57);
            builder.AddComponentParameter(58, "Kind", BannerKind.Info);
            builder.AddComponentParameter(59, "Inline", true);
            builder.AddAttribute(60, "ChildContent", (RenderFragment)(content =>
                content.AddContent(61, Text["TopicMessages_Purged"].Value)));
            builder.CloseComponent();
            builder.CloseElement();
        }

        if (_refusal is { } refusal)
        {
            builder.OpenElement(62, "div");
            builder.AddAttribute(63, "class", "topic-messages-banner");
            builder.AddAttribute(64, Scope);
            // Denied and TopicGone offer no retry; any other reason gets Try again, which reads
            // the first page with the current settings.
            if (refusal.Reason == MessageRefusalReason.Denied)
            {
                builder.OpenComponent<Banner>(65);
                builder.AddComponentParameter(66, "Kind", BannerKind.Warning);
                builder.AddComponentParameter(67, "Inline", true);
                builder.AddAttribute(68, "ChildContent", (RenderFragment)(content =>
                    content.AddContent(69, Text["TopicMessages_Denied", Topic].Value)));
                builder.CloseComponent();
            }
            else if (refusal.Reason == MessageRefusalReason.TopicGone)
            {
                builder.OpenComponent<Banner>(70);
                builder.AddComponentParameter(71, "Kind", BannerKind.Error);
                builder.AddComponentParameter(72, "Inline", true);
                builder.AddAttribute(73, "ChildContent", (RenderFragment)(content =>
                    content.AddContent(74, Text["TopicMessages_TopicGone", Topic].Value)));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<Banner>(75);
                builder.AddComponentParameter(76, "Kind", BannerKind.Error);
                builder.AddComponentParameter(77, "Inline", true);
                builder.AddComponentParameter(78, "PrimaryAction", Text["TopicMessages_TryAgain"].Value);
                builder.AddComponentParameter(79, "OnPrimaryAction", EventCallback.Factory.Create(this, (Func<Task>)ReadAsync));
                builder.AddAttribute(80, "ChildContent", (RenderFragment)(content =>
                    content.AddContent(81, Why(refusal))));
                builder.CloseComponent();
            }

            builder.CloseElement();
        }

        builder.OpenElement(82, "div");
        builder.AddAttribute(83, "class", "topic-messages-body");
        builder.AddAttribute(84, Scope);
        // A non-empty page shows the table, marked stale while the loader is visible.
        if (_messages is { Count: > 0 } messages)
        {
            builder.OpenComponent<MessageTable>(85);
            builder.AddComponentParameter(86, "Messages", messages);
            builder.AddComponentParameter(87, "Label", Text["TopicMessages_Table", Topic].Value);
            builder.AddComponentParameter(88, "Stale", _loading);
            builder.AddComponentParameter(89, "Chosen", _chosen);
            builder.AddComponentParameter(90, "OnOpen", EventCallback.Factory.Create(this, OnOpenMessage));
            builder.AddComponentParameter(91, "Widths", Widths);
            builder.AddComponentParameter(92, "OnResizeColumn", EventCallback.Factory.Create(this, OnResizeColumn));
            builder.CloseComponent();
        }
        else if (_messages is not null && _refusal is null && !_loading)
        {
            // Shown only with an answer, no refusal and no loader, so a refused read shows just
            // its banner.
            builder.OpenElement(93, "p");
            builder.AddAttribute(94, "class", "topic-messages-empty");
            builder.AddAttribute(95, Scope);
            // With Latest or Earliest an empty page means an empty topic; with an offset or
            // timestamp it only means nothing after that point.
            builder.AddContent(96, _readFrom is ReadFrom.Latest or ReadFrom.Earliest
                ? Text["TopicMessages_Empty", Topic].Value
                : Text["TopicMessages_EmptyFromHere"].Value);
            builder.CloseElement();
        }

        // Loader comes after the table or empty note inside the body.
        if (_loading)
        {
            builder.OpenElement(97, "div");
            builder.AddAttribute(98, "class", "topic-messages-loading");
            builder.AddAttribute(99, Scope);
            builder.OpenComponent<Loader>(100);
            builder.CloseComponent();
            builder.CloseElement();
        }

        builder.CloseElement();

        // Page bar appears after the first answer with messages, even an empty list.
        if (_messages is not null)
        {
            builder.OpenElement(101, "div");
            builder.AddAttribute(102, "class", "topic-messages-pages");
            builder.AddAttribute(103, "role", "toolbar");
            builder.AddAttribute(104, "aria-label", Text["TopicMessages_Pages"].Value);
            builder.AddAttribute(105, Scope);

            builder.OpenElement(106, "span");
            builder.AddAttribute(107, "class", "topic-messages-count");
            builder.AddAttribute(108, "aria-live", "polite");
            builder.AddAttribute(109, Scope);
            builder.AddContent(110, Counted);
            builder.CloseElement();

            // The hint's id is referenced by Next page below, and only while the set has ended.
            if (_ended)
            {
                builder.OpenElement(111, "span");
                builder.AddAttribute(112, "class", "topic-messages-end");
                builder.AddAttribute(113, Scope);
                builder.OpenComponent<Hint>(114);
                builder.AddComponentParameter(115, "id", EndId);
                builder.AddAttribute(116, "ChildContent", (RenderFragment)(content =>
                    content.AddContent(117, Text["TopicMessages_End"].Value)));
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.OpenComponent<ToolbarButton>(118);
            builder.AddComponentParameter(119, "Label", Text["TopicMessages_BackToStart"].Value);
            builder.AddComponentParameter(120, "ShowLabel", true);
            // Back to start stays enabled without a cursor, as it reads with the current settings.
            builder.AddComponentParameter(121, "Disabled", _reading);
            builder.AddComponentParameter(122, "OnClick", EventCallback.Factory.Create(this, (Func<Task>)ReadAsync));
            builder.CloseComponent();
            builder.AddMarkupContent(123, "\n            ");
            builder.OpenComponent<ToolbarButton>(124);
            builder.AddComponentParameter(125, "Label", Text["TopicMessages_NextPage"].Value);
            builder.AddComponentParameter(126, "ShowLabel", true);
            // Disabled on the last page, after a setting change and while reading.
            builder.AddComponentParameter(127, "Disabled", _reading || _next is null);
            builder.AddComponentParameter(128, "aria-describedby", _ended ? EndId : null);
            builder.AddComponentParameter(129, "OnClick", EventCallback.Factory.Create(this, ReadNextAsync));
            builder.CloseComponent();

            builder.CloseElement();
        }

        builder.CloseElement();
    }
}
