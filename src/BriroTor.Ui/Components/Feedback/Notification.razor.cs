/*
 * Renders a dismissible message banner whose layout depends on a measurement taken in the browser
 * after each render that shows new words. OnParametersSet discards the old measurement when the
 * words change, so the banner first renders in full. OnAfterRenderAsync then imports the script
 * module once, measures the root element and stores how many links fit and whether the text
 * overflows. A second render moves the links that do not fit into a More menu and shows the expand
 * toggle. Expansion state belongs to the parent through Expanded and ExpandedChanged, while the
 * menu's open state stays inside the component.
 */
using BriroTor.Ui.Components.Overlays;
using BriroTor.Ui.Primitives.Actions;
using BriroTor.Ui.Primitives.Icons;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;

using System.Globalization;
using System.Linq;

namespace BriroTor.Ui.Components.Feedback;

/// <summary>
/// Non-blocking message banner. Text that does not fit collapses
/// behind an expand toggle, and links that do not fit move into a
/// menu; the banner's script module does the measuring.
/// </summary>
public sealed class Notification : ComponentBase, IAsyncDisposable
{
   /// <summary>
   /// Path of the script module that OnAfterRenderAsync imports on its first measurement;
   /// DisposeAsync releases the same module.
   /// </summary>
   public const string Script = "./_content/BriroTor.Ui/Components/Feedback/Notification.razor.js";

   /// <summary>
   /// Added as a bare attribute to each element this component renders, so the component's scoped
   /// styles match them.
   /// </summary>
   const string Scope = "b-nowqdixw7b";

   /// <summary>
   /// The GUID in "N" format is 32 hex digits with no dashes, so each instance gets its own prefix
   /// and the aria ids of two banners on one page never collide.
   /// </summary>
   readonly string _id = $"notification-{Guid.NewGuid():N}";
   /// <summary>
   /// Captured from the root div during rendering and passed to the script's measure call.
   /// </summary>
   ElementReference _element;
   /// <summary>
   /// Null until the first measurement imports the module, and reused after that.
   /// </summary>
   IJSObjectReference? _module;

   /// <summary>Which kind of message this is: it picks the icon and the role.</summary>
   [Parameter]
   public NotificationKind Kind { get; set; }

   /// <summary>What the banner is about, in a few words.</summary>
   [Parameter, EditorRequired] public required string Title { get; set; }

   /// <summary>Detail or guidance, for anyone who wants more.</summary>
   [Parameter] public string? Text { get; set; }

   /// <summary>
   /// What went wrong, as a person reads it.
   /// </summary>
   [Parameter] public string? Error { get; set; }

   /// <summary>The product action the banner exists to offer.</summary>
   [Parameter] public NotificationAction? Action { get; set; }

   /// <summary>Related places, in the order the caller meant them.</summary>
   [Parameter] public IReadOnlyList<NotificationLink> Links { get; set; } = Array.Empty<NotificationLink>();

   /// <summary>Whether the banner shows all of itself or only a control line.</summary>
   [Parameter] public bool Expanded { get; set; }

   /// <summary>
   /// Raised with the requested value instead of changing Expanded here, so the parent owns the
   /// state and must pass it back down.
   /// </summary>
   [Parameter] public EventCallback<bool> ExpandedChanged { get; set; }

   /// <summary>When the user dismisses it.</summary>
   [Parameter] public EventCallback OnClose { get; set; }

   /// <summary>
   /// The script runtime used only to import the measuring module.
   /// </summary>
   [Inject] private IJSRuntime Scripts { get; set; } = null!;
   /// <summary>
   /// Supplies the labels for the expand, collapse, More and close controls.
   /// </summary>
   [Inject] private IStringLocalizer<Notification> Localized { get; set; } = null!;

   /// <summary>
   /// What the measurement last read. `OnAfterRenderAsync` runs after
   /// every render of this component, including the one the component
   /// asked for; a banner that reads the same is not measured again.
   /// </summary>
   string? _measured;

   /// <summary>
   /// How many links the banner has room for, `null` until something
   /// measured it. Null means "render the whole list", so no flash of
   /// collapsed content.
   /// </summary>
   int? _fit;

   /// <summary>
   /// Set from the measurement's Overflows value; the expand toggle renders only while this is
   /// true.
   /// </summary>
   bool _expandable;
   /// <summary>
   /// Whether the More menu is open; it is cleared whenever the words change or a menu line is
   /// chosen.
   /// </summary>
   bool _menu;

   string TitleId => _id + "-title";
   /// <summary>
   /// Any kind other than Error or Info falls back to the success icon.
   /// </summary>
   string IconName => Kind switch
   {
      NotificationKind.Error => "status/error",
      NotificationKind.Info => "status/info",
      _ => "status/success",
   };

   string ContentId => _id + "-content";
   string MoreId => _id + "-more";

   /// <summary>
   /// With no measurement every link stays inline; with a fit of 2 and 5 links, the first 2 render
   /// inline.
   /// </summary>
   IReadOnlyList<NotificationLink> InLine =>
      _fit is { } count ? new List<NotificationLink>(Links.Take(count)) : Links;

   /// <summary>
   /// Continuing the example, links 3 to 5 go here, and their positions in this list become the
   /// menu keys.
   /// </summary>
   IReadOnlyList<NotificationLink> InMore =>
      _fit is { } count ? new List<NotificationLink>(Links.Skip(count)) : Array.Empty<NotificationLink>();

   /// <summary>
   /// Each key is the link's index within InMore, formatted with the invariant culture so
   /// ChooseAsync can parse it back the same way.
   /// </summary>
   IReadOnlyList<PopupCell> MenuOfMore =>
      new List<PopupCell>(InMore.Select((link, at) => new PopupLine
      {
         Key = at.ToString(CultureInfo.InvariantCulture),
         Label = link.Label,
      }));

   /// <summary>
   /// Every word the banner shows, in reading order. When it changes,
   /// the last measurement no longer holds.
   /// </summary>
   string Reading =>
      string.Join(
         '\u001F',
         new[] { Title, Text, Error, Action?.Label }
            .Concat(Links.Select(link => link.Label)));

   public async ValueTask DisposeAsync()
   {
      // A banner that was never measured holds no module to release.
      if (_module is null) return;

      try
      {
         // If the circuit has already disconnected, the module cannot be released, and the
         // resulting exception is ignored.
         await _module.DisposeAsync();
      }
      catch (JSDisconnectedException)
      {
      }
   }

   protected override void OnParametersSet()
   {
      // Comparing against the last measured words keeps the current layout when only callbacks or
      // Expanded change.
      if (Reading == _measured) return;

      // A measurement from what the banner said before never counts
      // for what it says now: re-measure, and until then render in
      // full rather than against a stale measurement.
      _fit = null;
      _expandable = false;
      // An open menu could index into the old links, so it is closed together with the rest of the
      // stale layout.
      _menu = false;
   }

   protected override async Task OnAfterRenderAsync(bool firstRender)
   {
      var reading = Reading;
      // Without this check, the StateHasChanged below would start an endless loop of measuring and
      // rendering.
      if (reading == _measured) return;
      // This is recorded before the awaits, so renders that finish while the script is running do
      // not start a second measurement for the same words.
      _measured = reading;

      NotificationMeasure? measure;
      if (_module is null)
      {
         _module = await Scripts.InvokeAsync<IJSObjectReference>("import", Script);
      }

      // The element passed in is the one rendered for these words, which is why the reading was
      // captured before this call.
      measure = await _module.InvokeAsync<NotificationMeasure?>("measure", _element);

      // If the words changed during the awaits, the result describes the old content and is
      // dropped; OnParametersSet has already reset the layout, and the next render measures again.
      if (measure is null || reading != Reading) return;

      // The script's count is bounded to what exists: a fit of 5 with 3 links becomes 3, and -1
      // becomes 0.
      _fit = Math.Clamp(measure.Fit, 0, Links.Count);
      _expandable = measure.Overflows;

      // With no links and no overflow, a second render would show nothing new, so it is skipped.
      if (Links.Count > 0 || _expandable) StateHasChanged();
   }

   Task ToggleAsync() => ExpandedChanged.InvokeAsync(!Expanded);

   void OpenMenu() => _menu = true;
   void CloseMenu() => _menu = false;

   Task ChooseAsync(PopupLine line)
   {
      // The list is read before the menu closes so the chosen index refers to the entries the user
      // saw.
      var links = InMore;
      _menu = false;

      // NumberStyles.None rejects signs and whitespace, so only non-negative keys pass, and the
      // upper bound guards against a list that has shrunk.
      if (!int.TryParse(line.Key, NumberStyles.None, CultureInfo.InvariantCulture, out var at) ||
         at >= links.Count)
         return Task.CompletedTask;

      return links[at].OnClick.InvokeAsync();
   }

   protected override void BuildRenderTree(RenderTreeBuilder builder)
   {
      // The sequence numbers are fixed constants, so the renderer can match elements across
      // renders even when optional parts appear or disappear.
      builder.OpenElement(0, "div");
      builder.AddAttribute(1, "class", "notification notification-" + Kind.ToString().ToLowerInvariant());
      // Errors are announced right away through the alert role, while the other kinds use the
      // quieter status role.
      builder.AddAttribute(2, "role", Kind == NotificationKind.Error ? "alert" : "status");
      builder.AddAttribute(3, "aria-labelledby", TitleId);
      builder.AddAttribute(4, Scope);
      builder.AddElementReferenceCapture(5, value => _element = value);

      builder.OpenElement(6, "span");
      builder.AddAttribute(7, "class", "notification-type");
      builder.AddAttribute(8, Scope);
      builder.OpenComponent<Icon>(9);
      builder.AddComponentParameter(10, "Name", IconName);
      builder.CloseComponent();
      builder.CloseElement();
      builder.AddMarkupContent(11, "\n    ");

      builder.OpenElement(12, "div");
      builder.AddAttribute(13, "class", "notification-text");
      builder.AddAttribute(14, Scope);

      builder.OpenElement(15, "span");
      builder.AddAttribute(16, "id", TitleId);
      builder.AddAttribute(17, "class", "notification-title");
      builder.AddAttribute(18, Scope);
      builder.AddContent(19, Title);
      builder.CloseElement();

      if (Text is not null || Error is not null)
      {
         builder.OpenElement(20, "div");
         builder.AddAttribute(21, "id", ContentId);
         // When collapsed, the expanded class is left off and only a trailing space remains.
         builder.AddAttribute(22, "class", "notification-content " + (Expanded ? "notification-content-expanded" : null));
         builder.AddAttribute(23, Scope);

         if (Text is not null)
         {
            builder.OpenElement(24, "span");
            builder.AddAttribute(25, "class", "notification-body");
            builder.AddAttribute(26, Scope);
            builder.AddContent(27, Text);
            builder.CloseElement();
         }

         if (Error is not null)
         {
            builder.OpenElement(28, "span");
            builder.AddAttribute(29, "class", "notification-failure");
            builder.AddAttribute(30, Scope);
            builder.AddContent(31, Error);
            builder.CloseElement();
         }

         // This appears only after a measurement has reported overflow, never on the first full
         // render.
         if (_expandable)
         {
            builder.OpenElement(32, "button");
            builder.AddAttribute(33, "type", "button");
            builder.AddAttribute(34, "class", "notification-expand");
            builder.AddAttribute(35, "aria-expanded", Expanded ? "true" : "false");
            builder.AddAttribute(36, "aria-controls", ContentId);
            builder.AddAttribute(37, "aria-label",
               (Expanded ? Localized["Notification_Collapse"] : Localized["Notification_Expand"]).Value);
            builder.AddAttribute(38, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleAsync));
            builder.AddAttribute(39, Scope);
            builder.OpenElement(40, "span");
            builder.AddAttribute(41, "class", "theme-dark");
            builder.AddAttribute(42, Scope);
            builder.OpenComponent<Icon>(43);
            builder.AddComponentParameter(44, "Name", Expanded ? "general/chevronUp" : "general/chevronDown");
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
         }

         builder.CloseElement();
      }

      if (Action is not null || Links.Count > 0)
      {
         builder.OpenElement(45, "div");
         builder.AddAttribute(46, "class", "notification-actions");
         builder.AddAttribute(47, Scope);

         if (Action is { } action)
         {
            builder.OpenComponent<Button>(48);
            builder.AddComponentParameter(49, "Disabled", action.Disabled);
            builder.AddComponentParameter(50, "OnClick", EventCallback.Factory.Create(this, action.OnClick));
            builder.AddAttribute(51, "ChildContent", (RenderFragment)(content => content.AddContent(52, action.Label)));
            builder.CloseComponent();
         }

         if (Links.Count > 0)
         {
            builder.OpenElement(53, "div");
            builder.AddAttribute(54, "class", "notification-links");
            builder.AddAttribute(55, Scope);
            foreach (var link in InLine)
            {
               builder.OpenComponent<Link>(56);
               builder.AddComponentParameter(57, "OnClick", EventCallback.Factory.Create(this, link.OnClick));
               builder.AddAttribute(58, "ChildContent", (RenderFragment)(content => content.AddContent(59, link.Label)));
               builder.CloseComponent();
            }
            builder.CloseElement();

            // Links appear here only after a measurement placed at least one of them outside the
            // fit.
            if (InMore.Count > 0)
            {
               builder.OpenComponent<Link>(60);
               builder.AddComponentParameter(61, "id", MoreId);
               builder.AddComponentParameter(62, "data-more", true);
               builder.AddComponentParameter(63, "aria-haspopup", "menu");
               builder.AddComponentParameter(64, "aria-expanded", _menu ? "true" : "false");
               builder.AddComponentParameter(65, "Dropdown", true);
               builder.AddComponentParameter(66, "OnClick", EventCallback.Factory.Create(this, OpenMenu));
               builder.AddAttribute(67, "ChildContent", (RenderFragment)(content => content.AddContent(68, Localized["Notification_More"].Value)));
               builder.CloseComponent();
            }
            else if (_fit is null)
            {
               builder.OpenComponent<Link>(69);
               builder.AddComponentParameter(70, "data-more-probe", true);
               builder.AddComponentParameter(71, "aria-hidden", "true");
               builder.AddComponentParameter(72, "tabindex", "-1");
               builder.AddComponentParameter(73, "Dropdown", true);
               builder.AddAttribute(74, "ChildContent", (RenderFragment)(content => content.AddContent(75, Localized["Notification_More"].Value)));
               builder.CloseComponent();
            }
         }

         builder.CloseElement();
      }

      builder.CloseElement();
      builder.AddMarkupContent(76, "\n    ");

      builder.OpenElement(77, "span");
      builder.AddAttribute(78, "class", "notification-close");
      builder.AddAttribute(79, Scope);
      builder.OpenComponent<ToolbarButton>(80);
      builder.AddComponentParameter(81, "Label", Localized["Notification_Close"].Value);
      builder.AddComponentParameter(82, "Icon", "general/close");
      builder.AddComponentParameter(83, "OnClick", EventCallback.Factory.Create(this, OnClose));
      builder.CloseComponent();
      builder.CloseElement();

      // The count check keeps an empty menu from opening after a new measurement fits every link.
      if (_menu && InMore.Count > 0)
      {
         builder.OpenComponent<ContextMenu>(84);
         builder.AddComponentParameter(85, "Items", MenuOfMore);
         builder.AddComponentParameter(86, "Label", Localized["Notification_More"].Value);
         // The menu is positioned from the More link's id, which MoreId gives to that link above.
         builder.AddComponentParameter(87, "Origin", PopupOrigin.Beside(MoreId));
         builder.AddComponentParameter(88, "OnChoose", EventCallback.Factory.Create<PopupLine>(this, ChooseAsync));
         builder.AddComponentParameter(89, "OnClose", EventCallback.Factory.Create(this, CloseMenu));
         builder.CloseComponent();
      }

      builder.CloseElement();
   }
}
