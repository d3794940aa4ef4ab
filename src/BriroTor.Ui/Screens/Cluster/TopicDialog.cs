using Jalronor.Sdk.Application.Dispatching;
using BriroTor.Application.Topics;
using BriroTor.Contracts.Clusters;
using BriroTor.Contracts.Topics;
using BriroTor.Ui.Components.Connections;
using BriroTor.Ui.Components.Forms;
using BriroTor.Ui.Components.Overlays;
using BriroTor.Ui.Primitives.Actions;
using BriroTor.Ui.Primitives.Feedback;
using BriroTor.Ui.Primitives.Icons;
using BriroTor.Ui.Primitives.Inputs;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;

namespace BriroTor.Ui.Screens.Cluster;

/// <summary>
/// Creates a topic on <see cref="ConnectionId"/>. Leaving an advanced field empty keeps the cluster
/// default; the ones filled in become the creation's configuration overrides.
/// </summary>
public sealed class TopicDialog : ComponentBase
{
    /// <summary>
    /// The least width, in device-independent pixels, such a dialog is sized.
    /// </summary>
    private const int TheLeastWidth = 560;

    /// <summary>
    /// The least height, in device-independent pixels, such a dialog is sized.
    /// </summary>
    private const int TheLeastHeight = 272;

    /// <summary>
    /// The replication factor proposed, counted down to the cluster's size: kafka refuses a factor
    /// above the number of brokers.
    /// </summary>
    private const int TheUsualFactor = 3;

    /// <summary>
    /// The unit those waiting without limit are counted in.
    /// </summary>
    private const string Unlimited = "unlimited";

    /// <summary>
    /// The milliseconds in a unit of time and the bytes in a unit of size, the unlimited retention
    /// being <see cref="Unlimited"/>.
    /// </summary>
    private static readonly Dictionary<string, long> TheUnits = new()
    {
        ["hours"] = 3_600_000L,
        ["days"] = 86_400_000L,
        ["megabytes"] = 1_048_576L,
        ["gigabytes"] = 1_073_741_824L
    };

    /// <summary>
    /// The cleanup policies in the order they are offered, the deletion of messages, the compacting
    /// of a keyed log and both.
    /// </summary>
    private static readonly IReadOnlyList<TopicCleanup?> TheCleanups =
        [null, TopicCleanup.Delete, TopicCleanup.Compact, TopicCleanup.CompactAndDelete];

    /// <summary>
    /// The advanced settings, in the order they are shown.
    /// </summary>
    private static readonly TopicField[] TheAdvancedFields =
        [TopicField.RetentionMs, TopicField.RetentionBytes, TopicField.MinInSyncReplicas, TopicField.OtherConfigs];

    /// <summary>
    /// The prefix keying the controls to an element id unique to this dialog.
    /// </summary>
    private readonly string _id = $"topic-dialog-{Guid.NewGuid():N}";

    /// <summary>
    /// The refusals of the last create by the field they are attached to, each dropped once the
    /// operator types into its field.
    /// </summary>
    private readonly Dictionary<TopicField, TopicRefusal> _refused = [];

    /// <summary>
    /// The drafted values.
    /// </summary>
    private string _name = string.Empty;

    private string _partitions = "1";
    private string _factor = "1";
    private string _retention = string.Empty;
    private string _retentionUnit = "days";
    private string _retentionBytes = string.Empty;
    private string _retentionBytesUnit = "megabytes";
    private string _minInSync = string.Empty;
    private string _otherConfigs = string.Empty;
    private TopicCleanup? _cleanup;
    private bool _advanced;
    private bool _creating;
    private ClusterRefusal? _clusterRefusal;
    private TopicRefusal? _policy;
    private TextField? _nameField;
    private TextField? _partitionsField;
    private TextField? _factorField;
    private TextField? _retentionField;
    private TextField? _retentionBytesField;
    private TextField? _minInSyncField;
    private TextArea? _otherConfigsField;
    private TopicField? _toFocus;

    /// <summary>
    /// The cluster connected whose topics are created.
    /// </summary>
    [Parameter, EditorRequired]
    public required Guid ConnectionId { get; set; }

    /// <summary>
    /// The brokers in the cluster, the factor being counted down to them.
    /// </summary>
    [Parameter, EditorRequired]
    public required int Brokers { get; set; }

    /// <summary>
    /// Raised with the name of the topic created.
    /// </summary>
    [Parameter]
    public EventCallback<string> OnCreated { get; set; }

    /// <summary>
    /// Raised when the operator dismisses the dialog without creating.
    /// </summary>
    [Parameter]
    public EventCallback OnCancel { get; set; }

    [Inject]
    private IDispatcher Dispatcher { get; set; } = null!;

    [Inject]
    private IStringLocalizer<TopicDialog> Text { get; set; } = null!;

    /// <summary>
    /// Units of time the retention is written in, localized afresh at each read.
    /// </summary>
    private IReadOnlyList<DropdownOption> TimeUnits =>
    [
        new() { Key = "hours", Text = Text["TopicDialog_UnitHours"] },
        new() { Key = "days", Text = Text["TopicDialog_UnitDays"] },
        new() { Key = Unlimited, Text = Text["TopicDialog_UnitUnlimited"] }
    ];

    /// <summary>
    /// Units of size the retention in bytes is written in, besides the unlimited.
    /// </summary>
    private IReadOnlyList<DropdownOption> SizeUnits =>
    [
        new() { Key = "megabytes", Text = Text["TopicDialog_UnitMegabytes"] },
        new() { Key = "gigabytes", Text = Text["TopicDialog_UnitGigabytes"] },
        new() { Key = Unlimited, Text = Text["TopicDialog_UnitUnlimited"] }
    ];

    /// <summary>
    /// The proposed factor is the broker count held between 1 and 3. With 1 broker it is "1", with
    /// 2 it is "2", with 5 it is "3", and with 0 or a negative count it is "1". It is written in
    /// the invariant culture so that NumberOf parses it back.
    /// </summary>
    protected override void OnInitialized() => _factor = Math.Clamp(Brokers, 1, TheUsualFactor).ToString(System.Globalization.CultureInfo.InvariantCulture);

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Focus moves only after a create that ended without a topic, and only once per create.
        if (_toFocus is { } field)
        {
            // The request is cleared before awaiting. A render that happens during or after the
            // focus call then does not move the focus again.
            _toFocus = null;
            await FocusAsync(field);
        }
    }

    /// <summary>
    /// The non-negative whole the operator wrote, zero when it is not a number — which the backend
    /// refuses in terms of its role, a partition that a topic cannot have, a factor that none can.
    /// </summary>
    private static int NumberOf(string written) =>
        int.TryParse(written, System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out var value) ? value : 0;

    /// <summary>
    /// The count the operator wrote for one of the broker's capacities, absent when the field is
    /// empty.
    /// </summary>
    private static int? OptionalNumberOf(string written) => written.Length == 0 ? null : NumberOf(written);

    /// <summary>
    /// The bound a count and its unit name, in the kafka style the broker reads it in: a non-negative
    /// count in the unit it names or <c>-1</c> for the unlimited one; absent when the count is empty
    /// and a bound the backend refuses when what was written parses to no number at all — an
    /// arbitrary text, fractions and a number none but a long can carry, which overflows in the
    /// multiplication into the same refusal rather than wrapping into a negative bound that would
    /// mean no limit.
    /// </summary>
    private static long? RetentionOf(string written, string unit)
    {
        if (unit == Unlimited)
        {
            // The unlimited unit wins over whatever count is still written in the field, since the
            // input is disabled while this unit is chosen. The result is -1, the broker's value
            // for no limit.
            return -1;
        }

        // An empty count sends no override, so the cluster default applies. This check comes after
        // the unit check, so unlimited with an empty field still sends -1.
        if (written.Length == 0)
        {
            // Note that this keeps the cluster default.
            return null;
        }

        if (!long.TryParse(written, System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out var value))
        {
            // Text that is not a plain run of digits maps to 0, a bound the backend refuses. This
            // covers a sign, a decimal point, spaces, letters, and digits too many for a long.
            // Returning null here would instead quietly keep the cluster default.
            return 0;
        }

        try
        {
            // The multiplication is checked, so a count too large for a long after scaling becomes
            // 0, which the backend refuses. Unchecked, it could wrap to a negative bound, and the
            // broker reads a negative bound as no limit. For example, 7 days is 7 × 86,400,000 =
            // 604,800,000 ms, and 500 megabytes is 500 × 1,048,576 = 524,288,000 bytes.
            return checked(value * TheUnits[unit]);
        }
        catch (OverflowException)
        {
            return 0;
        }
    }

    /// <summary>
    /// The shown name of a cleanup policy, empty for the cluster default.
    /// </summary>
    private string NameOf(TopicCleanup? cleanup) => cleanup is { } value
        ? value switch
        {
            TopicCleanup.Delete => Text["TopicDialog_CleanupDelete"],
            TopicCleanup.Compact => Text["TopicDialog_CleanupCompact"],
            TopicCleanup.CompactAndDelete => Text["TopicDialog_CleanupBoth"],
            _ => string.Empty
        }
        : string.Empty;

    /// <summary>
    /// The element id of the control keyed to a name, stable within the dialog.
    /// </summary>
    private string IdOf(string field) => _id + "-" + field;

    /// <summary>
    /// Whether the last create refused a field, which carries an error and opens the advanced
    /// settings.
    /// </summary>
    private bool IsRefused(TopicField field) => _refused.ContainsKey(field);

    /// <summary>
    /// The words carrying the refusal attached to a field, or none when the field was not refused
    /// or the backend refused with a reason this client does not present.
    /// </summary>
    private string? ErrorOf(TopicField field)
    {
        if (!_refused.TryGetValue(field, out var refusal))
        {
            return null;
        }

        // Reasons this client has no wording for yield null. The field is still marked invalid but
        // shows no text. Reasons that take a Detail expect the backend to supply it.
        return refusal.Reason switch
        {
            TopicRefusalReason.NameRequired => Text["TopicDialog_NameRequired"].Value,
            TopicRefusalReason.NameTooLong => Text["TopicDialog_NameTooLong"].Value,
            TopicRefusalReason.NameInvalid => Text["TopicDialog_NameInvalid"].Value,
            TopicRefusalReason.NameReserved => Text["TopicDialog_NameReserved"].Value,
            TopicRefusalReason.AlreadyExists => Text["TopicDialog_AlreadyExists", _name].Value,
            TopicRefusalReason.Collides => Text["TopicDialog_Collides", _name, refusal.Detail!].Value,
            TopicRefusalReason.PartitionsOutOfRange => Text["TopicDialog_PartitionsOutOfRange"].Value,
            TopicRefusalReason.ReplicationOutOfRange => Text["TopicDialog_ReplicationOutOfRange", Brokers].Value,
            TopicRefusalReason.InvalidReplicationFactor => Text["TopicDialog_InvalidReplicationFactor", refusal.Detail!].Value,
            TopicRefusalReason.RetentionInvalid => Text["TopicDialog_RetentionInvalid"].Value,
            TopicRefusalReason.MinInSyncOutOfRange => Text["TopicDialog_MinInSyncOutOfRange", refusal.Detail!].Value,
            TopicRefusalReason.ConfigLineInvalid => Text["TopicDialog_ConfigLineInvalid", refusal.Detail!].Value,
            TopicRefusalReason.ConfigDuplicated => Text["TopicDialog_ConfigDuplicated", refusal.Detail!].Value,
            _ => null
        };
    }

    /// <summary>
    /// Keeps a field the operator typed and unmarks what the last create refused there, the
    /// refusal reading as relative to what was written before.
    /// </summary>
    private void Type(TopicField field, string value, Action<string> keep)
    {
        // The value is stored before the refusal is removed. Both happen in one callback, so the
        // next render shows the new text without the old error.
        keep(value);
        _refused.Remove(field);
    }

    /// <summary>
    /// The first field the last create refused, in the order the form shows them, or none.
    /// </summary>
    private TopicField? FirstRefused() =>
        new[] { TopicField.Name, TopicField.Partitions, TopicField.ReplicationFactor }
            .Concat(TheAdvancedFields)
            .Cast<TopicField?>()
            .FirstOrDefault(field => IsRefused(field!.Value));

    /// <summary>
    /// Moves the focus to the input a refusal is attached to, with nothing for a field whose input
    /// is not shown.
    /// </summary>
    private Task FocusAsync(TopicField field) => field switch
    {
        TopicField.Name => _nameField?.FocusAsync() ?? Task.CompletedTask,
        TopicField.Partitions => _partitionsField?.FocusAsync() ?? Task.CompletedTask,
        TopicField.ReplicationFactor => _factorField?.FocusAsync() ?? Task.CompletedTask,
        TopicField.RetentionMs => _retentionField?.FocusAsync() ?? Task.CompletedTask,
        TopicField.RetentionBytes => _retentionBytesField?.FocusAsync() ?? Task.CompletedTask,
        TopicField.MinInSyncReplicas => _minInSyncField?.FocusAsync() ?? Task.CompletedTask,
        TopicField.OtherConfigs => _otherConfigsField?.FocusAsync() ?? Task.CompletedTask,
        _ => Task.CompletedTask
    };

    /// <summary>
    /// Creates the topic with the drafted settings and reports it back, or states the refusals on
    /// their fields when it is not created.
    /// </summary>
    private async Task CreateAsync()
    {
        // Submitting again while a create is in flight is ignored, so the Enter key or a double
        // click sends one CreateTopic at a time. The inputs and the Create button are also
        // disabled meanwhile.
        if (_creating)
        {
            return;
        }

        _creating = true;
        // The footer errors from the previous attempt are dropped at once. The loader then shows
        // alone while the request runs.
        _clusterRefusal = null;
        _policy = null;

        try
        {
            var answer = await Dispatcher.SendAsync(new CreateTopic(
                ConnectionId,
                _name,
                NumberOf(_partitions),
                NumberOf(_factor))
            {
                RetentionMs = RetentionOf(_retention, _retentionUnit),
                RetentionBytes = RetentionOf(_retentionBytes, _retentionBytesUnit),
                CleanupPolicy = _cleanup,
                MinInSyncReplicas = OptionalNumberOf(_minInSync),
                OtherConfigs = _otherConfigs.Length == 0 ? null : _otherConfigs
            });

            // Refusals are cleared before the new answer is read, so a field the backend now
            // accepts loses its mark even if the operator never typed into it.
            _refused.Clear();
            foreach (var refusal in answer.Refusals)
            {
                if (refusal.Field is { } field)
                {
                    // TryAdd keeps only the first refusal the backend gave for each field, and
                    // later ones for the same field are dropped. A refusal with no field is a
                    // policy refusal, and only the last of those is kept.
                    _refused.TryAdd(field, refusal);
                }
                else
                {
                    _policy = refusal;
                }
            }

            // A refusal of the whole cluster can come along with field refusals. The footer shows
            // it ahead of any policy refusal.
            _clusterRefusal = answer.Refusal;

            if (answer.Created is { } created)
            {
                // On success the dialog hands the name to its owner and sets no focus. The finally
                // block still clears _creating.
                await OnCreated.InvokeAsync(created);
                return;
            }

            // Focus is only requested here. It runs in OnAfterRenderAsync, once the rerender has
            // produced the inputs and their captured references.
            _toFocus = FirstRefused();
            // The advanced group is opened whenever one of its fields is refused, so the refused
            // input is rendered and can take focus. The |= never closes a group the operator
            // already opened.
            _advanced |= TheAdvancedFields.Any(IsRefused);
        }
        finally
        {
            // This runs on success, on refusal and on an exception from the dispatcher, so the
            // form is never left disabled.
            _creating = false;
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals, each unique within the method, because Blazor's
        // diff pairs frames by them. Renumbering one, or using a computed value, makes inputs
        // rebuild and lose focus or typed state.
        builder.OpenComponent<Dialog>(0);
        builder.AddComponentParameter(1, "Title", Text["TopicDialog_Title"].Value);
        builder.AddComponentParameter(2, "SizeKey", "topic");
        builder.AddComponentParameter(3, "MinimumWidth", TheLeastWidth);
        builder.AddComponentParameter(4, "MinimumHeight", TheLeastHeight);
        builder.AddComponentParameter(5, "OnSubmit", EventCallback.Factory.Create(this, CreateAsync));
        builder.AddComponentParameter(6, "OnCancel", EventCallback.Factory.Create(this, OnCancel));
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(form =>
        {
            form.OpenElement(8, "div");
            form.AddAttribute(9, "class", "topic-dialog-form");

            form.OpenComponent<LabelledInput>(10);
            form.AddComponentParameter(11, "Label", Text["TopicDialog_Name"].Value);
            form.AddComponentParameter(12, "For", IdOf("name"));
            form.AddAttribute(13, "ChildContent", (RenderFragment)(input =>
            {
                input.OpenComponent<TextField>(14);
                input.AddComponentParameter(15, "id", IdOf("name"));
                input.AddComponentParameter(16, "Value", _name);
                // Every editable input goes through Type, so its refusal disappears as soon as the
                // operator edits what was refused.
                input.AddComponentParameter(17, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Type(TopicField.Name, value, typed => _name = typed)));
                input.AddComponentParameter(18, "Monospace", true);
                input.AddComponentParameter(19, "Disabled", _creating);
                input.AddComponentParameter(20, "Invalid", IsRefused(TopicField.Name));
                input.AddComponentParameter(21, "Error", ErrorOf(TopicField.Name));
                input.AddComponentReferenceCapture(22, component => _nameField = (TextField)component);
                input.CloseComponent();
            }));
            form.CloseComponent();

            form.OpenComponent<LabelledInput>(23);
            form.AddComponentParameter(24, "Label", Text["TopicDialog_Partitions"].Value);
            form.AddComponentParameter(25, "For", IdOf("partitions"));
            form.AddAttribute(26, "ChildContent", (RenderFragment)(input =>
            {
                input.OpenComponent<TextField>(27);
                input.AddComponentParameter(28, "id", IdOf("partitions"));
                input.AddComponentParameter(29, "Value", _partitions);
                input.AddComponentParameter(30, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Type(TopicField.Partitions, value, typed => _partitions = typed)));
                input.AddComponentParameter(31, "Numeric", true);
                input.AddComponentParameter(32, "Disabled", _creating);
                input.AddComponentParameter(33, "Invalid", IsRefused(TopicField.Partitions));
                input.AddComponentParameter(34, "Error", ErrorOf(TopicField.Partitions));
                input.AddComponentReferenceCapture(35, component => _partitionsField = (TextField)component);
                input.CloseComponent();
            }));
            form.CloseComponent();

            form.OpenComponent<LabelledInput>(36);
            form.AddComponentParameter(37, "Label", Text["TopicDialog_ReplicationFactor"].Value);
            form.AddComponentParameter(38, "For", IdOf("replication"));
            form.AddAttribute(39, "ChildContent", (RenderFragment)(input =>
            {
                input.OpenComponent<TextField>(40);
                input.AddComponentParameter(41, "id", IdOf("replication"));
                input.AddComponentParameter(42, "Value", _factor);
                input.AddComponentParameter(43, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Type(TopicField.ReplicationFactor, value, typed => _factor = typed)));
                input.AddComponentParameter(44, "Numeric", true);
                input.AddComponentParameter(45, "Disabled", _creating);
                input.AddComponentParameter(46, "Hint", Text["TopicDialog_ReplicationHint", Brokers].Value);
                input.AddComponentParameter(47, "Invalid", IsRefused(TopicField.ReplicationFactor));
                input.AddComponentParameter(48, "Error", ErrorOf(TopicField.ReplicationFactor));
                input.AddComponentReferenceCapture(49, component => _factorField = (TextField)component);
                input.CloseComponent();
            }));
            form.CloseComponent();

            form.OpenComponent<ExpandableGroup>(50);
            form.AddComponentParameter(51, "Title", Text["TopicDialog_Advanced"].Value);
            form.AddComponentParameter(52, "Expanded", _advanced);
            form.AddComponentParameter(53, "ExpandedChanged", EventCallback.Factory.Create<bool>(this, expanded => _advanced = expanded));
            form.AddAttribute(54, "ChildContent", (RenderFragment)(group =>
            {
                group.OpenComponent<LabelledInput>(55);
                group.AddComponentParameter(56, "Label", Text["TopicDialog_Retention"].Value);
                group.AddComponentParameter(57, "For", IdOf("retention"));
                group.AddAttribute(58, "ChildContent", (RenderFragment)(input =>
                {
                    input.OpenElement(59, "div");
                    input.AddAttribute(60, "class", "topic-dialog-amount");

                    input.OpenComponent<TextField>(61);
                    input.AddComponentParameter(62, "id", IdOf("retention"));
                    input.AddComponentParameter(63, "Value", _retention);
                    input.AddComponentParameter(64, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Type(TopicField.RetentionMs, value, typed => _retention = typed)));
                    input.AddComponentParameter(65, "Numeric", true);
                    // The count is disabled under the unlimited unit, whose value does not depend
                    // on it. The text is kept, so choosing a unit again restores it.
                    input.AddComponentParameter(66, "Disabled", _creating || _retentionUnit == Unlimited);
                    input.AddComponentParameter(67, "Invalid", IsRefused(TopicField.RetentionMs));
                    input.AddComponentParameter(68, "Error", ErrorOf(TopicField.RetentionMs));
                    input.AddComponentReferenceCapture(69, component => _retentionField = (TextField)component);
                    input.CloseComponent();

                    input.OpenComponent<Dropdown>(70);
                    input.AddComponentParameter(71, "aria-label", Text["TopicDialog_RetentionUnit"]);
                    input.AddComponentParameter(72, "Options", TimeUnits);
                    input.AddComponentParameter(73, "Value", _retentionUnit);
                    // Changing the unit drops the retention refusal like typing does, because the
                    // refusal was about the bound formed from the old unit.
                    input.AddComponentParameter(74, "ValueChanged", EventCallback.Factory.Create<string>(this, unit => Type(TopicField.RetentionMs, unit, chosen => _retentionUnit = chosen)));
                    input.AddComponentParameter(75, "Disabled", _creating);
                    input.CloseComponent();

                    input.CloseElement();
                }));
                group.CloseComponent();

                group.OpenComponent<LabelledInput>(76);
                group.AddComponentParameter(77, "Label", Text["TopicDialog_RetentionBytes"].Value);
                group.AddComponentParameter(78, "For", IdOf("retention-bytes"));
                group.AddAttribute(79, "ChildContent", (RenderFragment)(input =>
                {
                    input.OpenElement(80, "div");
                    input.AddAttribute(81, "class", "topic-dialog-amount");

                    input.OpenComponent<TextField>(82);
                    input.AddComponentParameter(83, "id", IdOf("retention-bytes"));
                    input.AddComponentParameter(84, "Value", _retentionBytes);
                    input.AddComponentParameter(85, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Type(TopicField.RetentionBytes, value, typed => _retentionBytes = typed)));
                    input.AddComponentParameter(86, "Numeric", true);
                    // The same rule applies to the size count under the unlimited unit.
                    input.AddComponentParameter(87, "Disabled", _creating || _retentionBytesUnit == Unlimited);
                    input.AddComponentParameter(88, "Invalid", IsRefused(TopicField.RetentionBytes));
                    input.AddComponentParameter(89, "Error", ErrorOf(TopicField.RetentionBytes));
                    input.AddComponentReferenceCapture(90, component => _retentionBytesField = (TextField)component);
                    input.CloseComponent();

                    input.OpenComponent<Dropdown>(91);
                    input.AddComponentParameter(92, "aria-label", Text["TopicDialog_RetentionBytesUnit"]);
                    input.AddComponentParameter(93, "Options", SizeUnits);
                    input.AddComponentParameter(94, "Value", _retentionBytesUnit);
                    // The same holds for the size unit, which changes the bytes sent without the
                    // count changing.
                    input.AddComponentParameter(95, "ValueChanged", EventCallback.Factory.Create<string>(this, unit => Type(TopicField.RetentionBytes, unit, chosen => _retentionBytesUnit = chosen)));
                    input.AddComponentParameter(96, "Disabled", _creating);
                    input.CloseComponent();

                    input.CloseElement();
                }));
                group.CloseComponent();

                group.OpenComponent<LabelledInput>(97);
                group.AddComponentParameter(98, "Label", Text["TopicDialog_Cleanup"].Value);
                // The cleanup choice has no single input to point For at. The label's id is given
                // to the segmented control through LabelledBy instead.
                group.AddComponentParameter(99, "LabelId", IdOf("cleanup"));
                group.AddAttribute(100, "ChildContent", (RenderFragment)(input =>
                {
                    input.OpenElement(101, "div");
                    input.AddAttribute(102, "class", "topic-dialog-choice");

                    input.OpenComponent<SegmentedControl<TopicCleanup?>>(103);
                    input.AddComponentParameter(104, "Options", TheCleanups);
                    input.AddComponentParameter(105, "TextOf", new Func<TopicCleanup?, string>(NameOf));
                    input.AddComponentParameter(106, "Value", _cleanup);
                    // Cleanup has no TopicField, so choosing a policy clears no refusal and never
                    // takes focus.
                    input.AddComponentParameter(107, "ValueChanged", EventCallback.Factory.Create<TopicCleanup?>(this, cleanup => _cleanup = cleanup));
                    // Clearing sets null, the first option, which sends no cleanup override.
                    input.AddComponentParameter(108, "Clearable", true);
                    input.AddComponentParameter(109, "Disabled", _creating);
                    input.AddComponentParameter(110, "LabelledBy", IdOf("cleanup"));
                    input.CloseComponent();

                    input.OpenComponent<Hint>(111);
                    input.AddAttribute(112, "ChildContent", (RenderFragment)(hint =>
                        hint.AddContent(113, Text["TopicDialog_CleanupHint"].Value)));
                    input.CloseComponent();

                    input.CloseElement();
                }));
                group.CloseComponent();

                group.OpenComponent<LabelledInput>(114);
                group.AddComponentParameter(115, "Label", Text["TopicDialog_MinInSync"].Value);
                group.AddComponentParameter(116, "For", IdOf("min-insync"));
                group.AddAttribute(117, "ChildContent", (RenderFragment)(input =>
                {
                    input.OpenComponent<TextField>(118);
                    input.AddComponentParameter(119, "id", IdOf("min-insync"));
                    input.AddComponentParameter(120, "Value", _minInSync);
                    input.AddComponentParameter(121, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Type(TopicField.MinInSyncReplicas, value, typed => _minInSync = typed)));
                    input.AddComponentParameter(122, "Numeric", true);
                    input.AddComponentParameter(123, "Disabled", _creating);
                    input.AddComponentParameter(124, "Invalid", IsRefused(TopicField.MinInSyncReplicas));
                    input.AddComponentParameter(125, "Error", ErrorOf(TopicField.MinInSyncReplicas));
                    input.AddComponentReferenceCapture(126, component => _minInSyncField = (TextField)component);
                    input.CloseComponent();
                }));
                group.CloseComponent();

                group.OpenComponent<LabelledInput>(127);
                group.AddComponentParameter(128, "Label", Text["TopicDialog_OtherConfigs"].Value);
                group.AddComponentParameter(129, "For", IdOf("other-configs"));
                group.AddAttribute(130, "ChildContent", (RenderFragment)(input =>
                {
                    input.OpenComponent<TextArea>(131);
                    input.AddComponentParameter(132, "id", IdOf("other-configs"));
                    input.AddComponentParameter(133, "Value", _otherConfigs);
                    input.AddComponentParameter(134, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Type(TopicField.OtherConfigs, value, typed => _otherConfigs = typed)));
                    input.AddComponentParameter(135, "Disabled", _creating);
                    input.AddComponentParameter(136, "Hint", Text["TopicDialog_OtherConfigsHint"].Value);
                    input.AddComponentParameter(137, "Invalid", IsRefused(TopicField.OtherConfigs));
                    input.AddComponentParameter(138, "Error", ErrorOf(TopicField.OtherConfigs));
                    input.AddComponentReferenceCapture(139, component => _otherConfigsField = (TextArea)component);
                    input.CloseComponent();
                }));
                group.CloseComponent();
            }));
            form.CloseComponent();

            form.CloseElement();
        }));
        builder.AddAttribute(140, "FooterStart", (RenderFragment)(footer =>
        {
            // While creating, only the loader shows. An earlier error would describe a request
            // that has already been replaced.
            if (_creating)
            {
                footer.OpenComponent<Loader>(141);
                footer.CloseComponent();
                return;
            }

            if (_clusterRefusal is { } refusal)
            {
                footer.OpenElement(142, "span");
                footer.AddAttribute(143, "class", "topic-dialog-error");
                footer.AddAttribute(144, "role", "alert");
                footer.OpenComponent<Icon>(145);
                footer.AddComponentParameter(146, "Name", "status/error");
                footer.CloseComponent();
                footer.OpenComponent<Hint>(147);
                footer.AddAttribute(148, "ChildContent", (RenderFragment)(hint =>
                {
                    hint.OpenComponent<RefusalMessage>(149);
                    hint.AddComponentParameter(150, "Refusal", refusal);
                    hint.CloseComponent();
                }));
                footer.CloseComponent();
                footer.CloseElement();
                return;
            }

            // A refusal tied to no field is shown as a policy violation with the backend's Detail.
            // It is shown only when there is no cluster refusal.
            if (_policy is { } policy)
            {
                footer.OpenElement(151, "span");
                footer.AddAttribute(152, "class", "topic-dialog-error");
                footer.AddAttribute(153, "role", "alert");
                footer.OpenComponent<Icon>(154);
                footer.AddComponentParameter(155, "Name", "status/error");
                footer.CloseComponent();
                footer.OpenComponent<Hint>(156);
                footer.AddAttribute(157, "ChildContent", (RenderFragment)(hint =>
                    hint.AddContent(158, Text["TopicDialog_PolicyViolation", policy.Detail!].Value)));
                footer.CloseComponent();
                footer.CloseElement();
            }
        }));
        builder.AddAttribute(159, "Buttons", (RenderFragment)(buttons =>
        {
            buttons.OpenComponent<Button>(160);
            // Cancel is not disabled while creating, so the operator can dismiss the dialog with a
            // request still in flight.
            buttons.AddComponentParameter(161, "OnClick", EventCallback.Factory.Create(this, OnCancel));
            buttons.AddAttribute(162, "ChildContent", (RenderFragment)(label =>
                label.AddContent(163, Text["TopicDialog_Cancel"].Value)));
            buttons.CloseComponent();

            buttons.OpenComponent<Button>(164);
            buttons.AddComponentParameter(165, "Variant", ButtonVariant.Primary);
            buttons.AddComponentParameter(166, "Submit", true);
            // Besides this, CreateAsync guards itself, since a form submit may not pass through
            // the disabled button.
            buttons.AddComponentParameter(167, "Disabled", _creating);
            buttons.AddAttribute(168, "ChildContent", (RenderFragment)(label =>
                label.AddContent(169, Text["TopicDialog_Create"].Value)));
            buttons.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
