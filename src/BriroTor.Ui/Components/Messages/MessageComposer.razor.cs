using BriroTor.Ui.Components.Editor;
using BriroTor.Ui.Primitives.Inputs;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;

namespace BriroTor.Ui.Components.Messages;

/// <summary>Compose one message to publish: optional partition / key fields, a JSON value, a validation refusal
/// banner, and the shared <c>Publish</c> action. Presentational — the caller runs validation and the publish
/// itself. <see cref="FocusRefusedAsync"/> focuses whichever field refused.</summary>
public sealed partial class MessageComposer
{
    [Inject] private IStringLocalizer<MessageComposer> Text { get; set; } = default!;

    [Parameter, EditorRequired] public required string Id { get; set; }

    /// <summary>
    /// Partition stays a string so the text field can hold partial or empty input; the caller
    /// parses it and reports PartitionError.
    /// </summary>
    [Parameter] public string Partition { get; set; } = default!;
    [Parameter] public EventCallback<string> PartitionChanged { get; set; }
    [Parameter] public string? PartitionError { get; set; }

    [Parameter] public string Key { get; set; } = default!;
    [Parameter] public EventCallback<string> KeyChanged { get; set; }

    [Parameter, EditorRequired] public required string Value { get; set; }
    [Parameter] public EventCallback<string> ValueChanged { get; set; }
    [Parameter] public string? ValueError { get; set; }

    /// <summary>Why the publish was refused. Null when nothing was refused.</summary>
    [Parameter] public string? Refusal { get; set; }

    [Parameter] public bool Disabled { get; set; }

    [Parameter] public EventCallback OnSubmit { get; set; }

    private TextField? _partitionField;
    private CodeEditor? _valueEditor;

    /// <summary>Move the keyboard focus to the field named by the current refusal (partition, else value). No-op
    /// when nothing refused.</summary>
    public Task FocusRefusedAsync()
    {
        // Partition is checked first, so when both fields refused, focus lands on the partition
        // field. A field whose reference is still null (not rendered yet) is skipped rather than
        // awaited.
        if (PartitionError != null && _partitionField != null)
        {
            return _partitionField.FocusAsync();
        }

        if (ValueError != null && _valueEditor != null)
        {
            return _valueEditor.FocusAsync();
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Builds the element ids the labels point at, e.g. Id "compose" gives "compose-partition", so
    /// Id must be unique on the page for each label to find its own field.
    /// </summary>
    private string IdOf(string field) => Id + "-" + field;
}
