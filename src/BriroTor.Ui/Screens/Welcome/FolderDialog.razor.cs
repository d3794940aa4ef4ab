using BriroTor.Contracts.Connections;
using BriroTor.Ui.Components.Forms;
using BriroTor.Ui.Components.Overlays;
using BriroTor.Ui.Primitives.Actions;
using BriroTor.Ui.Primitives.Inputs;

using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;

namespace BriroTor.Ui.Screens.Welcome;

/// <summary>
/// A folder's name, typed: a new folder, or the name a folder is renamed to.
/// The parent gives what submitting does: it takes the name, and answers with why
/// the name would not do, null once it is done.
/// </summary>
public sealed partial class FolderDialog : ComponentBase
{
    private const int TheWidth = 360;

    /// <summary>
    /// A fresh Guid per instance keeps the label's For tied to this dialog's own field, even if two
    /// dialogs are rendered at once.
    /// </summary>
    private readonly string _fieldId = $"folder-name-{Guid.NewGuid():N}";

    private TextField? _field;
    private string _name = string.Empty;
    private OrganizeRefusalReason? _refusal;
    private bool _focus = true;
    private bool _submitting;

    /// <summary>
    /// The name of the item to rename: its field opens with this name and the dialog wears its
    /// rename title. Null for a new folder, which opens an empty field.
    /// </summary>
    [Parameter] public string? Renaming { get; set; }

    /// <summary>
    /// Makes the folder, or renames it, from the typed name. Its result is the reason the name
    /// was refused, null once it is done.
    /// </summary>
    [Parameter, EditorRequired] public required Func<string, Task<OrganizeRefusalReason?>> Submit { get; set; }

    /// <summary>Called when the dialog is cancelled.</summary>
    [Parameter] public EventCallback OnCancel { get; set; }

    [Inject] private IStringLocalizer<FolderDialog> Text { get; set; } = null!;

    protected override void OnInitialized()
    {
        // Read only once, at initialization, so a later change to Renaming does not overwrite the
        // typed name.
        _name = Renaming ?? string.Empty;
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Once, when the dialog has opened.
        if (_focus && _field is not null)
        {
            // Cleared before awaiting, so focus is requested only once. It stays set until @ref
            // has filled _field after a render.
            _focus = false;
            await _field.FocusAsync();
        }
    }

    private void Type(string name)
    {
        _name = name;
        // The refusal follows the text it is about: a corrected name must not wear the old refusal.
        _refusal = null;
    }

    private async Task SubmitAsync()
    {
        // Disables the OK button while Submit runs, so the name is not submitted twice.
        _submitting = true;
        try
        {
            // A null result also clears any refusal left from an earlier try.
            _refusal = await Submit(_name);
        }
        finally
        {
            // In finally, so a throwing Submit does not leave the button disabled for good.
            _submitting = false;
        }
    }

    private string? ErrorOf(OrganizeRefusalReason? refusal)
    {
        // Null maps to no message. A reason without a text here throws rather than showing
        // nothing.
        return refusal switch
        {
            OrganizeRefusalReason.FolderRequired => Text["Folder_Required"].Value,
            OrganizeRefusalReason.FolderTooLong => Text["Folder_TooLong"].Value,
            OrganizeRefusalReason.FolderHasSlash => Text["Folder_HasSlash"].Value,
            OrganizeRefusalReason.FolderTaken => Text["Folder_Taken"].Value,
            null => null,
            _ => throw new ArgumentOutOfRangeException(nameof(refusal), refusal, "The refusal is not one of the name of a folder.")
        };
    }
}
