using BriroTor.Contracts.Connections;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;

namespace BriroTor.Ui.Screens.Welcome;

/// <summary>
/// The review of a connections file before anything is added: each connection it holds, with what
/// it warns of, ticked to be imported.
/// </summary>
public sealed partial class ImportDialog : ComponentBase
{
    private const int TheWidth = 560;

    /// <summary>
    /// The "N" format gives 32 hex digits with no dashes, so two open dialogs never share an id.
    /// </summary>
    private readonly string _id = $"import-dialog-{Guid.NewGuid():N}";

    /// <summary>The positions in the file of the connections ticked to be imported.</summary>
    private readonly HashSet<int> _chosen = [];

    private IReadOnlyList<ImportCandidate>? _seen;

    /// <summary>The connections the file holds, as the import read them.</summary>
    [Parameter, EditorRequired] public required IReadOnlyList<ImportCandidate> Candidates { get; set; }

    /// <summary>Whether the import is running, which holds the buttons.</summary>
    [Parameter] public bool Importing { get; set; }

    /// <summary>Raised with the ticked connections, in the file's order.</summary>
    [Parameter] public EventCallback<IReadOnlyList<ImportCandidate>> OnImport { get; set; }

    [Parameter] public EventCallback OnCancel { get; set; }

    [Inject] private IStringLocalizer<ImportDialog> Text { get; set; } = null!;

    protected override void OnParametersSet()
    {
        // Every connection starts ticked; another file starts over.
        if (ReferenceEquals(_seen, Candidates))
        {
            return;
        }

        _seen = Candidates;
        _chosen.Clear();
        _chosen.UnionWith(Candidates.Select(candidate => candidate.Index));
    }

    private string IdOf(ImportCandidate candidate) => $"{_id}-{candidate.Index}";

    private void Toggle(int index)
    {
        // Remove returns false when the connection wasn't ticked, and then it is ticked.
        if (!_chosen.Remove(index))
        {
            _chosen.Add(index);
        }
    }

    private Task ImportAsync() =>
        Importing || _chosen.Count == 0
            ? Task.CompletedTask
            : OnImport.InvokeAsync([.. Candidates.Where(candidate => _chosen.Contains(candidate.Index))]);

    /// <summary>One sentence per kind of warning, naming its subject where it has one.</summary>
    private string WarningOf(ImportWarning warning) =>
        Text[$"Import_Warning{warning.Kind}", warning.Subject ?? string.Empty];
}
