using BriroTor.Application.Messages;
using BriroTor.Contracts.Messages;
using BriroTor.Ui.Components.Messages;
using BriroTor.Ui.Components.Overlays;
using BriroTor.Ui.Primitives.Actions;
using BriroTor.Ui.Primitives.Feedback;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Jalronor.Sdk.Application.Dispatching;
namespace BriroTor.Ui.Screens.Cluster;

/// <summary>
/// An OPERATOR-OWNED surface: its own dialog — a titled caption, a Cancel
/// button and a named submit — that owns its FORM BUFFER: partition, key,
/// value. A REFUSAL — the local legality check or the producer's own
/// verdict — KEEPS the surface, focus back on the refused field when one
/// is named. A success hands the result to its HOST.
/// </summary>
public sealed class ProduceDialog : ComponentBase {
    private const int TheLeastWidth = 720;
    private const int TheLeastHeight = 510;

    /// <summary>
    /// Each dialog instance gets its own id, so two open dialogs never share element ids inside
    /// their composers.
    /// </summary>
    private readonly string _id = $"produce-dialog-{Guid.NewGuid():N}";
    private readonly Dictionary<ProduceField, ProduceRefusal> _refused = [];
    private MessageComposer? _composer;
    private bool _producing;
    private bool _focusRefused;
    // The refusal that NAMES no field: it KEEPS the surface and is shown
    // with its EXACT sentence.
    private ProduceRefusal? _clusterRefusal;

    // The form buffer, bound to the composer.
    private string _partition = string.Empty;
    private string _key = string.Empty;
    private string _value = string.Empty;

    /// <summary>The connection the topic rides.</summary>
    [Parameter, EditorRequired] public required Guid ConnectionId { get; set; }

    /// <summary>The topic, verbatim.</summary>
    [Parameter, EditorRequired] public required string Topic { get; set; }

    /// <summary>How many partitions the topic has — the OPEN bound.</summary>
    [Parameter, EditorRequired] public required int Partitions { get; set; }

    /// <summary>The value the form opens with.</summary>
    [Parameter, EditorRequired] public required string Value { get; set; }

    /// <summary>Raised with the written record.</summary>
    [Parameter] public EventCallback<Production> OnProduced { get; set; }

    /// <summary>Nothing produced — the operator cancelled.</summary>
    [Parameter] public EventCallback OnCancel { get; set; }

    [Inject] private IDispatcher Dispatcher { get; set; } = null!;
    [Inject] private IStringLocalizer<ProduceDialog> Text { get; set; } = null!;

    // ---- field refusals: shown beside their field ----
    private string? PartitionError => _refused.ContainsKey(ProduceField.Partition)
        ? Text["ProduceDialog_PartitionOutOfRange", Partitions - 1].Value : null;

    private string? ValueError => _refused.ContainsKey(ProduceField.Value)
        ? Text["ProduceDialog_TooLarge"].Value : null;

    // The refusal that names no field: the EXACT sentence, no focus move.
    private string? ClusterRefusal => _clusterRefusal is not { } refusal ? null
        : refusal.Reason switch {
            ProduceRefusalReason.TooLarge => Text["ProduceDialog_TooLargeForTopic", refusal.Detail].Value,
            ProduceRefusalReason.TopicGone => Text["ProduceDialog_TopicGone", Topic].Value,
            ProduceRefusalReason.Denied => Text["ProduceDialog_Denied", Topic].Value,
            ProduceRefusalReason.TimedOut => Text["ProduceDialog_TimedOut"].Value,
            _ => Text["ProduceDialog_Failed", refusal.Detail].Value,
        };

    /// <summary>
    /// The opening value, ADOPTED once: later renders leave what the
    /// composer holds alone.
    /// </summary>
    protected override void OnInitialized() => _value = Value;

    /// <summary>
    /// After a refusal that names a field, focus moves to the refused field.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender) {
        // The composer reference is captured during rendering, so it is null until the first
        // render has completed.
        if (_focusRefused && _composer is not null) {
            // The flag is cleared before the await so that renders caused by the focus call do not
            // focus the field again.
            _focusRefused = false;
            await _composer.FocusRefusedAsync();
        }
    }

    private void TypePartition(string value) {
        _partition = value;
        _refused.Remove(ProduceField.Partition); // the operator's own correction ends its crumb
    }

    private void TypeKey(string value) {
        _key = value;
        _refused.Remove(ProduceField.Value);
    }

    private void TypeValue(string value) {
        _value = value;
        _refused.Remove(ProduceField.Value);
    }

    // ---- Produce: the legality check BEFORE any wire + the one command ----
    private async Task ProduceAsync() {
        // A second submit while the first send is still awaiting returns here. Both the dialog's
        // and the composer's submit callbacks lead to this method.
        if (_producing) return; // a double-submit never fires twice
        // Old refusals are cleared before the check so that each attempt shows only its own
        // verdict. A field the operator fixed loses its error, and the cluster sentence from the
        // last send goes away.
        _refused.Clear();
        _clusterRefusal = null;
        // The partition text is parsed here along with the legality check. The parsed number goes
        // out through the out variable and is used only when no refusal came back.
        var refusals = ProduceMessageText.Refusals(
            Topic, Partitions, _partition, _key, _value, out var partition);
        if (Keep(refusals)) return; // SERVER UNTOUCHED — KEPT, focused on the field
        // The flag is set only after the local check passes, so a local refusal never disables the
        // form or shows the loader.
        _producing = true;
        try {
            var answer = await Dispatcher.SendAsync(new ProduceMessage(
                ConnectionId, Topic, Partitions, partition, _key, _value));
            if (answer.Produced is { } produced) {
                // The value sent is the same one reported, because the composer is disabled while
                // the send awaits. The finally block still clears the flag after this return.
                await OnProduced.InvokeAsync(new Production { Produced = produced, Value = _value }); // the host's step from here
                return;
            }
            // The producer's OWN refusal keeps the surface with its EXACT sentence.
            Keep(answer.Refusals);
        }
        finally { _producing = false; }
    }

    // ANY refusal keeps the surface; true when the set held one.
    private bool Keep(IReadOnlyList<ProduceRefusal> refusals) {
        foreach (var refusal in refusals) {
            // Only the first refusal for each field is kept. A field-less refusal overwrites any
            // earlier one, so the last such refusal is the sentence shown.
            if (refusal.Field is { } field) _refused.TryAdd(field, refusal);
            else _clusterRefusal = refusal;
        }
        // Focus moves only when a field was named. A refusal that names no field is shown, and the
        // caret stays where it is.
        _focusRefused = _refused.Count > 0;
        // This is true for any refusal, including one that names no field, so the caller stops
        // before any send.
        return refusals.Count > 0;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder) {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "produce-dialog");
        // Sequence numbers must stay fixed for each source position so that Blazor can diff
        // renders. Gaps in the numbering do no harm.
        builder.OpenComponent<Dialog>(3);
        builder.AddComponentParameter(4, "Title", Text["ProduceDialog_Title", Topic].Value);
        builder.AddComponentParameter(5, "Width", TheLeastWidth);
        builder.AddComponentParameter(6, "SizeKey", "produce");
        builder.AddComponentParameter(7, "MinimumWidth", TheLeastWidth);
        builder.AddComponentParameter(8, "MinimumHeight", TheLeastHeight);
        builder.AddComponentParameter(9, "OnSubmit", EventCallback.Factory.Create(this, ProduceAsync));
        builder.AddComponentParameter(10, "OnCancel", EventCallback.Factory.Create(this, OnCancel));
        builder.AddAttribute(11, "ChildContent", (RenderFragment)(content => {
            content.OpenComponent<MessageComposer>(12);
            content.AddComponentParameter(13, "Id", _id);
            content.AddComponentParameter(14, "Partition", _partition);
            content.AddComponentParameter(15, "PartitionChanged", EventCallback.Factory.Create<string>(this, TypePartition));
            content.AddComponentParameter(16, "PartitionError", PartitionError);
            content.AddComponentParameter(17, "Key", _key);
            content.AddComponentParameter(18, "KeyChanged", EventCallback.Factory.Create<string>(this, TypeKey));
            content.AddComponentParameter(19, "Value", _value);
            content.AddComponentParameter(20, "ValueChanged", EventCallback.Factory.Create<string>(this, TypeValue));
            content.AddComponentParameter(21, "ValueError", ValueError);
            content.AddComponentParameter(22, "Refusal", ClusterRefusal);
            // The form is disabled while a send is in flight, and the submit button below is
            // disabled the same way.
            content.AddComponentParameter(23, "Disabled", _producing);
            content.AddComponentParameter(24, "OnSubmit", EventCallback.Factory.Create(this, ProduceAsync));
            // This capture gives OnAfterRenderAsync the composer it needs to move focus.
            content.AddComponentReferenceCapture(25, composer => _composer = (MessageComposer)composer);
            content.CloseComponent();
        }));
        builder.AddAttribute(26, "FooterStart", (RenderFragment)(footer => {
            if (_producing) {
                footer.OpenComponent<Loader>(27);
                footer.CloseComponent();
            }
        }));
        builder.AddAttribute(28, "Buttons", (RenderFragment)(buttons => {
            buttons.OpenComponent<Button>(29);
            buttons.AddComponentParameter(30, "OnClick", EventCallback.Factory.Create(this, OnCancel));
            buttons.AddAttribute(31, "ChildContent", (RenderFragment)(label =>
                label.AddContent(32, Text["ProduceDialog_Cancel"].Value)));
            buttons.CloseComponent();
            buttons.OpenComponent<Button>(34);
            buttons.AddComponentParameter(35, "Variant", ButtonVariant.Primary);
            buttons.AddComponentParameter(36, "Submit", true);
            buttons.AddComponentParameter(37, "Disabled", _producing);
            buttons.AddAttribute(38, "ChildContent", (RenderFragment)(label =>
                label.AddContent(39, Text["ProduceDialog_Produce"].Value)));
            buttons.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }
}
