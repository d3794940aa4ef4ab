/*
 * Renders a menu or listbox from an ordered list of cells and tracks one selected line by its
 * index into Cells, driven by keys and pointer events that raise the parent's callbacks. An
 * in-place popup renders and works with no script. A floating popup first renders invisible at the
 * corner; after that render, OnAfterRenderAsync imports the script module, calls "open" to
 * measure, computes a placement and renders again at that position. With a grip, it also hands the
 * script a reference to itself, so the script can report new sizes through Resized. The popup
 * never removes itself: closing means raising OnClose, and DisposeAsync releases the script side
 * by the same id passed to "open".
 */
using System.Globalization;
using BriroTor.Ui.Primitives.Feedback;
using BriroTor.Ui.Primitives.Icons;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;

namespace BriroTor.Ui.Components.Overlays;

/// <summary>
///     A popup of contextual options.
/// </summary>
public sealed class Popup : ComponentBase, IAsyncDisposable
{
    /// <summary>
    /// Module path imported only on the first render of a floating popup; the code calls its
    /// "open", "resizable" and "release" functions.
    /// </summary>
    private const string TheScript = "./_content/BriroTor.Ui/Components/Overlays/Popup.razor.js";
    /// <summary>
    /// "popup-" plus a GUID in N format (32 hex digits), unique per instance; it prefixes every
    /// line's element id and is the key the script is told to release.
    /// </summary>
    private readonly string _id = $"popup-{Guid.NewGuid():N}";
    /// <summary>
    /// Filled by the element reference capture during rendering, so it can only be passed to the
    /// script after the first render.
    /// </summary>
    private ElementReference _element;
    /// <summary>
    /// Stays null for in-place popups and whenever the import fails, in which case DisposeAsync
    /// makes no script calls.
    /// </summary>
    private IJSObjectReference? _script;
    /// <summary>
    /// Created only when a grip is registered with the script; it is disposed in DisposeAsync
    /// whatever else happens there.
    /// </summary>
    private DotNetObjectReference<Popup>? _self;
    /// <summary>
    /// Null until the first measurement; while null, Style keeps a floating popup transparent at
    /// the corner.
    /// </summary>
    private PopupPlacement? _placed;
    /// <summary>
    /// Index into Cells, not into the lines only, so header and separator positions count; -1 means
    /// nothing is selected.
    /// </summary>
    private int _selected = -1;
    /// <summary>
    /// Set only by the script's resize report; once set, it takes precedence over Width in Style.
    /// </summary>
    private (int Width, int Height)? _resized;

    /// <summary>The lines and headers, in order, the user can navigate.</summary>
    [Parameter]
    [EditorRequired]
    public required IReadOnlyList<PopupCell> Cells { get; set; }

    /// <summary>The accessible name of the popup, says which one it is.</summary>
    [Parameter]
    [EditorRequired]
    public required string Label { get; set; }

    /// <summary>A fixed width in pixels.</summary>
    [Parameter]
    public int? Width { get; set; }

    /// <summary>
    ///     The trigger it floats from; null for a popup already in place,
    ///     eg the menu under a button.
    /// </summary>
    [Parameter]
    public PopupOrigin? Origin { get; set; }

    /// <summary>Whether it offers points to pick between, checked.</summary>
    [Parameter]
    public bool Listbox { get; set; }

    /// <summary>Whether a floating popup offers a grip to resize it.</summary>
    [Parameter]
    public bool Resizable { get; set; }

    /// <summary>
    ///     Whether it has a parent menu; making it a flyout one level in
    ///     view further.
    /// </summary>
    [Parameter]
    public bool Nested { get; set; }

    /// <summary>The line whose flyout is open.</summary>
    [Parameter]
    public PopupLine? Expanded { get; set; }

    /// <summary>Raised when a line is picked.</summary>
    [Parameter]
    public EventCallback<PopupLine> OnChoose { get; set; }

    /// <summary>Raised on the line's secondary action.</summary>
    [Parameter]
    public EventCallback<PopupLine> OnAction { get; set; }

    /// <summary>Raised when a line's flyout should open.</summary>
    [Parameter]
    public EventCallback<PopupLine> OnExpand { get; set; }

    /// <summary>Raised when the pointer enters a line.</summary>
    [Parameter]
    public EventCallback<PopupLine> OnHover { get; set; }

    /// <summary>Raised when the search field changes, with what is searched for.</summary>
    [Parameter]
    public EventCallback<string> OnSearch { get; set; }

    /// <summary>Raised when it closes itself, click away, Esc, or ArrowLeft in a flyout.</summary>
    [Parameter]
    public EventCallback OnClose { get; set; }

    [Inject]
    private IJSRuntime Script { get; set; } = default!;

    /// <summary>
    /// Used only for the grip's accessible name, looked up under the "Popup_Resize" key.
    /// </summary>
    [Inject]
    private IStringLocalizer<Popup> Text { get; set; } = default!;

    /// <summary>
    /// Only floating popups can have a grip, so Resizable has no effect on an in-place popup.
    /// </summary>
    private bool Grip => Resizable && Origin != null;

    /// <summary>
    /// Top-level popups always reserve the icon column. A nested flyout reserves it only if some
    /// line has an icon or is checked, since checked lines draw a checkmark in that column.
    /// </summary>
    private bool IconRoom => !Nested || Cells.OfType<PopupLine>().Any(line => line.Icon != null || line.Checked);

    /// <summary>
    /// Null when the index is out of range or points at a non-line cell; for example, with 3 cells
    /// and _selected at 5, after the list shrank.
    /// </summary>
    private PopupLine? SelectedLine =>
        _selected >= 0 && _selected < Cells.Count ? Cells[_selected] as PopupLine : null;

    private string? Style
    {
        get
        {
            // Invariant culture keeps the pixel numbers independent of the current culture. A
            // resize report wins over Width; with neither, no size is written.
            var sized = _resized != null
                ? string.Create(
                    CultureInfo.InvariantCulture,
                    $"width: {_resized.Value.Width}px; height: {_resized.Value.Height}px;")
                : Width != null
                    ? string.Create(CultureInfo.InvariantCulture, $"width: {Width}px;")
                    : null;

            // An in-place popup is laid out by the page, so it gets its size only and no position.
            if (Origin == null) return sized;

            var placed = _placed;
            // Before the script has measured, the floating popup sits transparent at the corner
            // rather than showing in the wrong spot.
            if (placed == null) return sized + " left: 0; top: 0; opacity: 0;";

            // For example, Width 240 placed at 10, 20 gives "width: 240px; left: 10px; top:
            // 20px;". A null size interpolates as empty.
            return string.Create(
                CultureInfo.InvariantCulture,
                $"{sized} left: {placed.Left}px; top: {placed.Top}px;");
        }
    }

    /// <summary>
    /// Tells the module to drop its state for this popup's id, then disposes the module reference.
    /// A lost connection during either call is swallowed.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        try
        {
            if (_script != null)
            {
                // "release" must go through the module reference, so it runs before that reference
                // is disposed.
                await _script.InvokeVoidAsync("release", _id);
                await _script.DisposeAsync();
            }
        }
        catch (JSDisconnectedException)
        {
            // The disposal raced the circuit, nothing left to tell.
        }
        finally
        {
            // Runs in finally so the .NET object reference is freed even when a script call
            // throws.
            _self?.Dispose();
        }
    }

    /// <summary>JS reports the new size after a resize.</summary>
    [JSInvokable("Resized")]
    public Task ResizedAsync(int width, int height)
    {
        // Calls from script are not Blazor UI events, so StateHasChanged is needed to re-render.
        // For example, Resized(320, 200) makes Style start with "width: 320px; height: 200px;".
        _resized = (width, height);
        StateHasChanged();
        return Task.CompletedTask;
    }

    /// <summary>
    ///     The element id of a line, for <c>aria-labelledby</c>.
    /// </summary>
    public string ElementIdOf(PopupLine line)
    {
        // Lines are matched by Key, not by reference, so an equal-keyed line from a rebuilt list
        // still resolves. A key not present throws. A line at Cells index 4 yields the id suffix
        // "-4".
        var index = IndexOf(line);
        if (index < 0) throw new ArgumentException("The line is not one of the popup.", nameof(line));
        return LineId(index);
    }

    /// <summary>
    /// The selection is kept by index whenever that index still lands on a line, even if the list
    /// was replaced. Otherwise a listbox selects its first checked line, anything else its first
    /// line, and -1 is kept when there are no lines. For example, with [header, A, B checked], a
    /// listbox selects 2, and a menu selects 1.
    /// </summary>
    protected override void OnParametersSet()
    {
        // A new list may no longer hold the selected line.
        if (SelectedLine == null)
        {
            var checkedIndex = Listbox
                ? Lines().Where(index => ((PopupLine)Cells[index]).Checked).DefaultIfEmpty(-1).First()
                : -1;
            _selected = checkedIndex >= 0 ? checkedIndex : Lines().DefaultIfEmpty(-1).First();
        }
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Script work happens once, on the first render, and only for floating popups.
        if (!firstRender || Origin == null) return;

        try
        {
            _script = await Script.InvokeAsync<IJSObjectReference>("import", TheScript);
            // "open" gets the element, this popup's id and the origin's element id; it returns the
            // measured size, or null.
            var measure = await _script.InvokeAsync<PopupMeasure?>("open", _element, _id, Origin.ElementId);
            // Without a measurement, the popup falls back to 4, 4 and gets no grip below.
            _placed = measure != null ? PopupPlacement.Place(measure, Origin) : new() { Left = 4, Top = 4 };
            // OnAfterRenderAsync does not re-render by itself, so this second render is what moves
            // the popup into view.
            StateHasChanged();

            if (Grip && measure != null)
            {
                // The reference lets the script call ResizedAsync. For example, a measured width
                // of 180.2 becomes a minimum width of 181.
                _self = DotNetObjectReference.Create(this);
                await _script.InvokeVoidAsync("resizable", _element, _self, new PopupResizeOptions
                {
                    // The minimum is the popup's own natural size, the
                    // grip opens new room rather than crushing.
                    MinimumWidth = (int)Math.Ceiling(measure.Width),
                    MinimumHeight = (int)Math.Ceiling(measure.Height),
                });
            }
        }
        catch
        {
            // Unconnected in a render test, the popup is the open one then.
        }
    }

    /// <summary>
    /// Ids use the Cells index, so a line's id depends on how many cells come before it, headers
    /// included.
    /// </summary>
    private string LineId(int index) => $"{_id}-{index}";

    /// <summary>
    /// Linear scan for the first line with an equal Key; returns a Cells index, or -1 when no line
    /// matches.
    /// </summary>
    private int IndexOf(PopupLine line) =>
        Lines().Where(index => ((PopupLine)Cells[index]).Key == line.Key).DefaultIfEmpty(-1).First();

    /// <summary>Whether the line is the one whose flyout is open.</summary>
    private bool IsExpanded(PopupLine line) => Expanded?.Key == line.Key;

    /// <summary>The indices of the lines, not the headers, in order.</summary>
    private IEnumerable<int> Lines() => Enumerable.Range(0, Cells.Count).Where(index => Cells[index] is PopupLine);

    /// <summary>
    /// Keys not listed, and listed keys whose condition fails, do nothing.
    /// </summary>
    private Task PressAsync(KeyboardEventArgs pressed)
    {
        switch (pressed.Key)
        {
            case "ArrowDown":
                Move(1);
                return Task.CompletedTask;

            case "ArrowUp":
                Move(-1);
                return Task.CompletedTask;

            case "Enter":
                // Ctrl or Meta with Enter runs the secondary action only when the selected line
                // has one; otherwise Enter picks the line as usual.
                if (SelectedLine is { Action: not null } tool && (pressed.CtrlKey || pressed.MetaKey))
                    return OnAction.InvokeAsync(tool);
                if (SelectedLine is { } line)
                    return ChooseAsync(line);
                break;

            case "ArrowRight":
                // Expansion by key checks Submenu, while a pick through ChooseAsync checks
                // Children.
                if (SelectedLine is { Submenu: not null } parent)
                    return OnExpand.InvokeAsync(parent);
                break;

            case "ArrowLeft":
                // ArrowLeft closes only a flyout; in a top-level popup it does nothing.
                if (Nested) return CloseAsync();
                break;

            case "Escape":
                return CloseAsync();
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Moves among the lines only, skipping headers, separators, search fields and footers, and
    /// wraps at both ends.
    /// </summary>
    private void Move(int step)
    {
        var lines = Lines().ToList();
        if (lines.Count == 0) return;

        var at = lines.IndexOf(_selected);
        // The double modulo keeps the result non-negative, because C# % can return negative
        // values. With lines at [1, 2, 4] and 4 selected, Down gives (2 + 1) % 3 = 0, which is
        // index 1. Up from 1 gives (-1 % 3 + 3) % 3 = 2, which is index 4.
        _selected = lines[((at + step) % lines.Count + lines.Count) % lines.Count];
    }

    /// <summary>
    /// Disabled lines ignore picks. A line without Children raises OnChoose, and a line with
    /// Children raises OnExpand.
    /// </summary>
    private Task ChooseAsync(PopupLine? line) => line switch
    {
        { Disabled: true } => Task.CompletedTask,
        { Children: null } => OnChoose.InvokeAsync(line),
        _ => OnExpand.InvokeAsync(line!),
    };

    /// <summary>
    ///     A pick, or the line's action on a ctrl or meta click.
    /// </summary>
    private Task PressLineAsync(PopupLine line, MouseEventArgs pressed) =>
        line.Action != null && (pressed.CtrlKey || pressed.MetaKey)
            ? OnAction.InvokeAsync(line)
            : ChooseAsync(line);

    /// <summary>
    /// Hovering moves the selection, so arrow keys continue from where the pointer was.
    /// </summary>
    private Task HoverAsync(int index, PopupLine line)
    {
        _selected = index;
        return OnHover.InvokeAsync(line);
    }

    /// <summary>Pointed away, the flyout's own line keeps the selection.</summary>
    private void Leave()
    {
        // When the pointer leaves, the selection returns to the line that opened the current
        // flyout. With no flyout open, it stays where the pointer left it.
        if (Expanded is { } opener && IndexOf(opener) is var index && index >= 0)
            _selected = index;
    }

    private Task CloseAsync() => OnClose.InvokeAsync();

    /// <summary>
    /// A null input value is reported as an empty string.
    /// </summary>
    private Task SearchAsync(ChangeEventArgs typed) =>
        OnSearch.InvokeAsync(typed.Value?.ToString() ?? string.Empty);

    /// <summary>
    /// The sequence numbers are fixed per call site and let Blazor's diffing match output between
    /// renders. A new call needs its own unused number, kept in source order.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Only a top-level floating popup draws a backdrop. A mousedown or right-click on it
        // raises OnClose, and the browser's context menu is suppressed there.
        if (Origin != null && !Nested)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "popup-backdrop");
            builder.AddAttribute(2, "onmousedown", EventCallback.Factory.Create<MouseEventArgs>(this, CloseAsync));
            builder.AddAttribute(3, "oncontextmenu", EventCallback.Factory.Create<MouseEventArgs>(this, CloseAsync));
            builder.AddEventPreventDefaultAttribute(4, "oncontextmenu", true);
            builder.CloseElement();
        }

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "popup " + (Origin == null ? "popup-in-place" : "popup-floating"));
        builder.AddAttribute(8, "style", Style);
        builder.AddAttribute(9, "role", Listbox ? "listbox" : "menu");
        // An in-place popup sits in the tab order; a floating one is focusable only from script.
        builder.AddAttribute(10, "tabindex", Origin == null ? "0" : "-1");
        builder.AddAttribute(11, "aria-label", Label);
        // Focus stays on the container while aria-activedescendant points assistive technology at
        // the selected line's id.
        builder.AddAttribute(12, "aria-activedescendant", SelectedLine == null ? null : LineId(_selected));
        builder.AddAttribute(13, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, PressAsync));
        builder.AddAttribute(14, "onmouseleave", EventCallback.Factory.Create<MouseEventArgs>(this, Leave));
        builder.AddElementReferenceCapture(16, element => _element = element);

        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "popup-cells");

        for (var index = 0; index < Cells.Count; index++)
        {
            // Each callback below captures this copy. The shared for variable would otherwise be
            // read at click time, after the loop has finished.
            var at = index;
            switch (Cells[at])
            {
                case PopupHeader header:
                    builder.OpenElement(20, "div");
                    builder.AddAttribute(21, "class", "popup-header");
                    builder.AddAttribute(22, "role", "presentation");
                    builder.AddContent(24, header.Text);
                    builder.CloseElement();
                    break;

                case PopupSearch search:
                    builder.OpenElement(25, "div");
                    builder.AddAttribute(26, "class", "popup-search");
                    builder.AddAttribute(27, "role", "presentation");
                    builder.OpenElement(29, "div");
                    builder.AddAttribute(30, "class", "popup-search-field");
                    builder.OpenComponent<Icon>(32);
                    builder.AddComponentParameter(33, "Name", "general/search");
                    builder.CloseComponent();
                    builder.AddMarkupContent(34, "\n");
                    builder.OpenElement(35, "input");
                    builder.AddAttribute(36, "type", "text");
                    builder.AddAttribute(37, "role", "searchbox");
                    builder.AddAttribute(38, "class", "popup-search-input");
                    builder.AddAttribute(39, "value", search.Value);
                    builder.AddAttribute(40, "placeholder", search.Placeholder);
                    builder.AddAttribute(41, "aria-label", search.Placeholder);
                    builder.AddAttribute(42, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, SearchAsync));
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(44, "\n<hr class=\"popup-search-line\">");
                    builder.CloseElement();
                    break;

                case PopupLine line:
                    builder.OpenElement(45, "div");
                    builder.AddAttribute(46, "id", LineId(at));
                    builder.AddAttribute(
                        47,
                        "class",
                        "popup-line " + (at == _selected ? "popup-line-selected" : null) + " " +
                        (line.Disabled ? "popup-line-disabled" : null));
                    builder.AddAttribute(48, "role", Listbox ? "option" : "menuitem");
                    // In a listbox, aria-selected reflects Checked, not the keyboard selection.
                    builder.AddAttribute(49, "aria-selected", Listbox ? line.Checked ? "true" : "false" : null);
                    builder.AddAttribute(50, "aria-disabled", line.Disabled ? "true" : null);
                    // aria-haspopup and aria-expanded appear only on lines with a Submenu;
                    // expanded means Expanded has the same Key.
                    builder.AddAttribute(51, "aria-haspopup", line.Submenu == null ? null : "menu");
                    builder.AddAttribute(
                        52,
                        "aria-expanded",
                        line.Submenu == null ? null : IsExpanded(line) ? "true" : "false");
                    builder.AddAttribute(
                        53,
                        "onmouseenter",
                        EventCallback.Factory.Create<MouseEventArgs>(this, () => HoverAsync(at, line)));
                    builder.AddAttribute(
                        54,
                        "onclick",
                        EventCallback.Factory.Create<MouseEventArgs>(this, pressed => PressLineAsync(line, pressed)));

                    // Project lines use their own layout: the project icon, a title with a star
                    // when it is a favorite, the path, then a check column. They have no icon
                    // column or shortcut.
                    if (line.Project is { } project)
                    {
                        builder.OpenElement(56, "span");
                        builder.AddAttribute(57, "class", "popup-line-content popup-line-project");
                        builder.OpenComponent<ProjectIcon>(59);
                        builder.AddComponentParameter(60, "Initials", project.Initials);
                        builder.AddComponentParameter(61, "Color", project.Color);
                        builder.CloseComponent();
                        builder.AddMarkupContent(62, "\n");
                        builder.OpenElement(63, "span");
                        builder.AddAttribute(64, "class", "popup-line-text");
                        builder.OpenElement(66, "span");
                        builder.AddAttribute(67, "class", "popup-line-title");
                        builder.OpenElement(69, "span");
                        builder.AddAttribute(70, "class", "popup-line-label");
                        builder.AddContent(72, line.Label);
                        builder.CloseElement();
                        if (project.Favorite)
                        {
                            builder.OpenElement(73, "span");
                            builder.AddAttribute(74, "class", "popup-line-favorite");
                            builder.OpenComponent<Icon>(76);
                            builder.AddComponentParameter(77, "Name", "nodes/star");
                            builder.CloseComponent();
                            builder.CloseElement();
                        }
                        builder.CloseElement();
                        builder.AddMarkupContent(78, "\n");
                        builder.OpenElement(79, "span");
                        builder.AddAttribute(80, "class", "popup-line-path");
                        builder.AddContent(82, project.Path);
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(83, "\n");
                        builder.OpenElement(84, "span");
                        builder.AddAttribute(85, "class", "popup-line-check");
                        if (line.Checked)
                        {
                            builder.OpenComponent<Icon>(87);
                            builder.AddComponentParameter(88, "Name", "general/checkmark");
                            builder.CloseComponent();
                        }
                        builder.CloseElement();
                        builder.AddMarkupContent(89, "\n");
                        // The action button is rendered only while this line is selected; see
                        // ActionOf.
                        builder.AddContent(90, ActionOf(line, at));
                        builder.CloseElement();
                    }
                    else
                    {
                        builder.OpenElement(91, "span");
                        builder.AddAttribute(92, "class", "popup-line-content");
                        // Without icon room, the column is omitted entirely rather than rendered
                        // empty.
                        if (IconRoom)
                        {
                            builder.OpenElement(94, "span");
                            builder.AddAttribute(95, "class", "popup-line-icon");
                            // A checked line without its own icon shows a checkmark in the icon
                            // column.
                            var icon = line.Icon ?? (line.Checked ? "general/checkmark" : null);
                            if (icon != null)
                            {
                                builder.OpenComponent<Icon>(97);
                                builder.AddComponentParameter(98, "Name", icon);
                                builder.CloseComponent();
                            }
                            builder.CloseElement();
                        }

                        // A hint wraps the label and the hint in a shared container; without one,
                        // the label stands alone.
                        if (line.Hint != null)
                        {
                            builder.OpenElement(99, "span");
                            builder.AddAttribute(100, "class", "popup-line-texts");
                            builder.OpenElement(102, "span");
                            builder.AddAttribute(103, "class", "popup-line-label");
                            builder.AddContent(105, line.Label);
                            builder.CloseElement();
                            builder.AddMarkupContent(106, "\n");
                            builder.OpenElement(107, "span");
                            builder.AddAttribute(108, "class", "popup-line-hint");
                            builder.AddContent(110, line.Hint);
                            builder.CloseElement();
                            builder.CloseElement();
                        }
                        else
                        {
                            builder.OpenElement(111, "span");
                            builder.AddAttribute(112, "class", "popup-line-label");
                            builder.AddContent(114, line.Label);
                            builder.CloseElement();
                        }

                        if (line.Shortcut != null)
                        {
                            builder.OpenElement(115, "span");
                            builder.AddAttribute(116, "class", "popup-line-shortcut");
                            builder.AddContent(118, line.Shortcut);
                            builder.CloseElement();
                        }

                        if (line.Submenu != null)
                        {
                            builder.OpenElement(119, "span");
                            builder.AddAttribute(120, "class", "popup-line-submenu");
                            builder.OpenComponent<Icon>(122);
                            builder.AddComponentParameter(123, "Name", "general/chevronRight");
                            builder.CloseComponent();
                            builder.CloseElement();
                        }

                        builder.AddContent(124, ActionOf(line, at));
                        builder.CloseElement();
                    }

                    builder.CloseElement();
                    break;

                // A labelled separator must be matched before the bare PopupSeparator case, which
                // would otherwise catch every separator.
                case PopupSeparator { Label: { } separatorLabel }:
                    builder.OpenElement(125, "div");
                    builder.AddAttribute(126, "class", "popup-separator popup-separator-labelled");
                    builder.AddAttribute(127, "role", "separator");
                    builder.AddAttribute(128, "aria-label", separatorLabel);
                    builder.AddMarkupContent(130, "<span class=\"popup-separator-line\"></span>\n");
                    builder.OpenElement(131, "span");
                    builder.AddAttribute(132, "class", "popup-separator-label");
                    builder.AddContent(134, separatorLabel);
                    builder.CloseElement();
                    builder.CloseElement();
                    break;

                case PopupSeparator:
                    builder.AddMarkupContent(135, "<div class=\"popup-separator\" role=\"separator\"></div>");
                    break;

                case PopupFooter footer:
                    builder.OpenElement(136, "div");
                    builder.AddAttribute(137, "class", "popup-footer");
                    builder.AddAttribute(138, "role", "presentation");
                    builder.AddContent(140, footer.Text);
                    builder.CloseElement();
                    break;
            }
        }

        builder.CloseElement();

        // The grip sits outside the cells container, so it does not scroll with the cells.
        if (Grip)
        {
            builder.OpenElement(141, "div");
            builder.AddAttribute(142, "class", "popup-grip");
            builder.AddAttribute(143, "role", "separator");
            builder.AddAttribute(144, "aria-label", Text["Popup_Resize"].Value);
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    /// <summary>The action button of the selected line, if it has one.</summary>
    private RenderFragment? ActionOf(PopupLine line, int at)
    {
        // Returns null unless the line has an action and is the selected one. Moving the selection
        // therefore moves the only visible action button.
        var action = line.Action;
        if (action == null || at != _selected) return null;

        return actions =>
        {
            actions.OpenElement(146, "span");
            actions.AddAttribute(147, "class", "popup-line-actions");
            actions.OpenElement(149, "button");
            actions.AddAttribute(150, "type", "button");
            actions.AddAttribute(151, "class", "popup-line-action");
            // tabindex -1 keeps the button out of the tab order; from the keyboard, the action is
            // reached with Ctrl or Meta plus Enter.
            actions.AddAttribute(152, "tabindex", "-1");
            actions.AddAttribute(153, "aria-label", action.Label);
            actions.AddAttribute(154, "title", action.Label);
            actions.AddAttribute(
                155,
                "onclick",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => OnAction.InvokeAsync(line)));
            // Stopping propagation keeps the line's own onclick from also picking or expanding the
            // line when its action button is clicked.
            actions.AddEventStopPropagationAttribute(156, "onclick", true);
            actions.OpenComponent<Icon>(158);
            actions.AddComponentParameter(159, "Name", action.Icon);
            actions.CloseComponent();
            actions.CloseElement();
            actions.CloseElement();
            actions.AddMarkupContent(160, "\n");
        };
    }
}
