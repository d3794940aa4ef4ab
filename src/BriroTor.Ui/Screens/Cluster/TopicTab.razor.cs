#pragma warning disable MA0094, MA0046

namespace BriroTor.Ui.Screens.Cluster;

using BriroTor.Contracts.Messages;
using BriroTor.Ui.Components.Shell;
using BriroTor.Ui.Primitives.Tables;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;

/// <summary>
/// The container for the content opened from one topic row.
///
/// <para>
/// It owns the sections it shows and which one is selected, so the shell that opens it keeps one
/// component for every topic rather than one per section. Each section is kept rendered once it
/// has been opened: the messages grid keeps what it was scrolled to and a half run purge keeps
/// coming.
/// </para>
/// </summary>
public sealed partial class TopicTab : ComponentBase
{
   /// <summary>The section whose panel is showing.</summary>
   private TopicSection _section;

   /// <summary>
   /// The sections that have been opened at least once.
   /// </summary>
   /// <remarks>
   /// A section is kept rendered once it has been opened, so its list keeps what it was scrolled to
   /// and a half run purge keeps coming. A section that has never been opened renders only its empty
   /// panel. Messages is open when the tab is.
   /// </remarks>
   private readonly HashSet<TopicSection> _visited = [ TopicSection.Messages ];

   /// <summary>
   /// The strings the tab's labels are read from.
   /// </summary>
   [Inject] private IStringLocalizer<TopicTab> Text { get; set; } = null!;

   /// <summary>The connection the topic lives on.</summary>
   [Parameter, EditorRequired] public required Guid ConnectionId { get; set; }

   /// <summary>The topic whose content is shown.</summary>
   [Parameter, EditorRequired] public required string Topic { get; set; }

   /// <summary>The number of partitions the topic has.</summary>
   [Parameter, EditorRequired] public required int PartitionCount { get; set; }

   /// <summary>The shell's id for the tab, which the panels' ids derive from.</summary>
   [Parameter, EditorRequired] public required string Id { get; set; }

   /// <summary>The section to show when the tab is first rendered.</summary>
   [Parameter] public TopicSection OpensOn { get; set; } = TopicSection.Messages;

   /// <summary>Raised when the user chooses another section, so the tab's title and opener track it.</summary>
   [Parameter] public EventCallback<TopicSection> OnSectionChosen { get; set; }

   /// <summary>Whether the tab is hidden.</summary>
   [Parameter] public bool Hidden { get; set; }

   /// <summary>Whether the topic is the server's own.</summary>
   [Parameter] public bool Internal { get; set; }

   /// <summary>A message written to the topic and to land at the top, shown once.</summary>
   [Parameter] public ProducedMessage? Written { get; set; }

   /// <summary>Raised when the user chooses to write a message, so the flow opens over the whole screen.</summary>
   [Parameter] public EventCallback OnProduce { get; set; }

   /// <summary>Raised when the user chooses to add partitions, carrying how many to add.</summary>
   [Parameter] public EventCallback<int> OnAddPartitions { get; set; }

   /// <summary>Raised when a purge completes, so the screen can say the record count moved.</summary>
   [Parameter] public EventCallback OnPurged { get; set; }

   /// <summary>A value handed to the messages section that tells it the topic has been purged.</summary>
   [Parameter] public int Purged { get; set; }

   /// <summary>Which revision of the topic's partition count the tab was shown against, so a section loaded earlier can tell it grew while it was away.</summary>
   [Parameter] public int Revision { get; set; }

   /// <summary>Raised when the user chooses a message, so the screen can put it in a view and raise the tab.</summary>
   [Parameter] public EventCallback<MessageRow> OnOpenMessage { get; set; }

   /// <summary>Each surface's settled column widths, as stored.</summary>
   [Parameter] public IReadOnlyDictionary<string, IReadOnlyDictionary<string, int>>? Columns { get; set; }

   /// <summary>When the user has dragged a pinned column's divider, so the screen keeps the new width.</summary>
   [Parameter] public EventCallback<ColumnWidth> OnResizeColumn { get; set; }

   /// <summary>The sections the topic has, as the sub-header's tabs.</summary>
   private IReadOnlyList<HeaderTabItem> Sections =>
   [
      new HeaderTabItem { Key = nameof(TopicSection.Messages), Text = Text["TopicTab_Messages"], Controls = PanelOf(TopicSection.Messages) },
      new HeaderTabItem { Key = nameof(TopicSection.Partitions), Text = Text["TopicTab_Partitions"], Controls = PanelOf(TopicSection.Partitions) },
      new HeaderTabItem { Key = nameof(TopicSection.Configuration), Text = Text["TopicTab_Configuration"], Controls = PanelOf(TopicSection.Configuration) },
   ];

   /// <summary>The id of a section's panel, which its tab points at.</summary>
   /// <param name="section">The section.</param>
   /// <returns>The id.</returns>
   private string PanelOf(TopicSection section) => $"{Id}-{section.ToString().ToLowerInvariant()}";

   /// <summary>
   /// Opens on the requested section.
   /// </summary>
   protected override void OnInitialized()
   {
      // OpensOn is read only here, so a later change to it does not move the selected section;
      // after the first render only Choose changes it.
      _section = OpensOn;
      // The opening section must be marked visited too, or a tab opened on Partitions or
      // Configuration would render that panel empty. Adding Messages again is harmless, since the
      // set ignores duplicates.
      _visited.Add(_section);
   }

   /// <summary>Raised when the user chooses a section, which is then the one shown.</summary>
   /// <param name="key">The chosen tab's key.</param>
   /// <returns>A task that completes when the choice has been reported.</returns>
   private Task Choose(string key)
   {
      // The key is one of the nameof values in Sections, so it parses back to the same member; a
      // tab key that is not a TopicSection name would throw here.
      _section = Enum.Parse<TopicSection>(key);
      // Once added, a section is never removed, so its component stays mounted and only its hidden
      // state changes from then on.
      _visited.Add(_section);
      // The section is set before the callback is raised, so the panel switches even if the parent
      // does nothing with the report.
      return OnSectionChosen.InvokeAsync(_section);
   }

   /// <summary>The settled widths of one surface's columns.</summary>
   /// <param name="table">The surface to read.</param>
   /// <returns>Those widths, or none when the screen passed none.</returns>
   private IReadOnlyDictionary<string, int>? WidthsOf(string table) =>
      Columns?.GetValueOrDefault(table);
}
