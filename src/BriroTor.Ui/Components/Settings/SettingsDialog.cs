/*
 * A settings dialog built as a Blazor component, with an appearance page for theme, density and
 * language and an updates page for the channel and a manual update check. Each choice is held in
 * its own field. Chosen turns those fields back into a SettingsView, and Changed compares that
 * with _saved to decide whether Apply is enabled. OnInitialized shows the settings already in
 * State at once, and OnInitializedAsync then queries the stored ones through the dispatcher.
 * Saving sends SaveAppSettings, and Ok saves before invoking OnClose. Dispose unhooks the update
 * offer's event and cancels the token passed to the query, the check and the save.
 */
using System.Globalization;

using BriroTor.Application.Settings;
using BriroTor.Application.Updates;
using BriroTor.Contracts.Settings;
using BriroTor.Ui.Components.Forms;
using BriroTor.Ui.Components.Overlays;
using BriroTor.Ui.Components.Trees;
using BriroTor.Ui.Primitives.Actions;
using BriroTor.Ui.Primitives.Feedback;
using BriroTor.Ui.Primitives.Inputs;
using Jalronor.Sdk.Application.Dispatching;

using Jalronor.Sdk.Desktop;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;

namespace BriroTor.Ui.Components.Settings;

/// <summary>The application's settings, changed without leaving the program.</summary>
/// <remarks>
///     Nothing is saved until <b>Apply</b> or <b>Ok</b> is chosen; <b>Cancel</b> closes without saving.
/// </remarks>
public sealed class SettingsDialog : ComponentBase, IDisposable {
    /// <summary>
    /// Used both as the dialog's width and as its minimum width, so the dialog cannot be made
    /// narrower than it opens.
    /// </summary>
    private const int TheWidth = 891;
    private const int TheLeastHeight = 655;
    /// <summary>
    /// These keys serve as tree item keys and as dropdown keys; TheSystem is shared by the theme
    /// and language dropdowns as their "follow the system" key.
    /// </summary>
    private const string Appearance = "appearance";
    private const string Updates = "updates";
    private const string TheSystem = "system";
    private const string TheLightHeader = "light-header";

    /// <summary>
    /// The order here is the order the segmented control shows its options in.
    /// </summary>
    private static readonly DensityPreference[] TheDensities = {
        DensityPreference.Comfortable, DensityPreference.Compact
    };

    /// <summary>
    /// Culture is the value stored in the settings, and Name is a localizer key. Show restores only
    /// these cultures; any other stored culture shows as the system choice.
    /// </summary>
    private static readonly (string Culture, string Name)[] Languages = {
        ("en-US", "Settings_LanguageEnglish"), ("pt-BR", "Settings_LanguagePortuguese")
    };

    /// <summary>
    /// Guid format "N" gives 32 hex digits without hyphens, so each dialog instance gets its own
    /// element ids and labels never point into another instance.
    /// </summary>
    private readonly string _id = $"settings-{Guid.NewGuid():N}";

    /// <summary>
    /// Cancelled and disposed in Dispose; its token goes to the settings query, the update check
    /// and the save.
    /// </summary>
    private readonly CancellationTokenSource _leaving = new();
    /// <summary>
    /// True while a check runs; the button is then replaced by a loader and any earlier result is
    /// hidden.
    /// </summary>
    private bool _checking;
    /// <summary>
    /// Null until a check started from this dialog returns; CheckText is null until then.
    /// </summary>
    private UpdateCheck? _check;
    private DensityPreference _density;
    private UpdateChannelPreference _channel;
    /// <summary>
    /// Either TheSystem or a culture key from Languages, as set by Show or chosen in the language
    /// dropdown.
    /// </summary>
    private string _language = TheSystem;
    private string _category = Appearance;
    private string _search = string.Empty;
    /// <summary>
    /// Set by Show in OnInitialized before the first render, so Changed always has something to
    /// compare with.
    /// </summary>
    private SettingsView _saved = null!;
    /// <summary>
    /// True while a save is in flight; it disables Apply and Ok and makes further saves return
    /// early.
    /// </summary>
    private bool _saving;
    private string _theme = TheSystem;

    /// <summary>
    /// Invoked by Cancel, by the dialog's own cancel, and by Ok after saving.
    /// </summary>
    [Parameter] public EventCallback OnClose { get; set; }

    [Inject] private IDispatcher Dispatcher { get; set; } = null!;

    [Inject] private AppSettingsState State { get; set; } = null!;

    [Inject] private UpdateOffer Offer { get; set; } = null!;

    [Inject] private TimeProvider Time { get; set; } = null!;

    [Inject] private IStringLocalizer<SettingsDialog> Text { get; set; } = null!;

    /// <summary>
    /// A Browser host makes UnavailableInTheDemo non-null, which disables the channel and the
    /// check.
    /// </summary>
    [Inject] private DesktopHostKind Host { get; set; }

    /// <summary>The reason there is no channel to choose here, or nothing, where there can be one to choose.</summary>
    private string? UnavailableInTheDemo => Host != DesktopHostKind.Browser ? null : Text["Settings_UnavailableInTheDemo"];

    /// <summary>
    /// Built anew on each read; the keys match the strings that Show writes into _theme and that
    /// Chosen reads back.
    /// </summary>
    private IReadOnlyList<DropdownOption> TheThemes => [
        new DropdownOption { Key = TheSystem, Text = Text["Settings_ThemeSystem"] },
        new DropdownOption { Key = "light", Text = Text["Settings_ThemeLight"] },
        new DropdownOption { Key = "dark", Text = Text["Settings_ThemeDark"] },
        new DropdownOption { Key = TheLightHeader, Text = Text["Settings_ThemeLightWithLightHeader"] }
    ];

    /// <summary>The languages offered, following the system's own first.</summary>
    private IReadOnlyList<DropdownOption> TheLanguages {
        get {
            // The system entry goes first so it heads the list, ahead of the fixed cultures.
            var options = new List<DropdownOption> {
                new() { Key = TheSystem, Text = Text["Settings_LanguageSystem"] }
            };

            options.AddRange(Languages.Select(language => new DropdownOption {
                Key = language.Culture, Text = Text[language.Name]
            }));

            return options;
        }
    }

    /// <summary>
    /// Keys are the enum names, so ChooseChannel can parse them back and _channel.ToString()
    /// selects the matching option.
    /// </summary>
    private IReadOnlyList<DropdownOption> TheChannels => [
        new DropdownOption { Key = UpdateChannelPreference.Stable.ToString(), Text = Text["Settings_ChannelStable"] },
        new DropdownOption { Key = UpdateChannelPreference.Beta.ToString(), Text = Text["Settings_ChannelBeta"] }
    ];

    /// <summary>The categories the search keeps, each matched by its own name and the names of its settings.</summary>
    private IReadOnlyList<TreeItem> Shown => [
        .. Kept(Text["Settings_Appearance"], Text["Settings_Theme"], Text["Settings_Density"],
            Text["Settings_Language"])
            ? new[] { new TreeItem { Key = Appearance, Text = Text["Settings_Appearance"] } }
            : [],
        .. Kept(Text["Settings_Updates"], Text["Settings_Channel"], Text["Settings_CheckNow"])
            ? new[] { new TreeItem { Key = Updates, Text = Text["Settings_Updates"] } }
            : []
    ];

    /// <summary>
    ///     The page being shown: the chosen category while the search keeps it, the first kept category once it does not,
    ///     and the chosen one again when the search keeps none.
    /// </summary>
    private string Page {
        // For example, if updates is open and "theme" is searched, only appearance is kept and it
        // is shown, while _category stays updates. Clearing the search brings updates back, and a
        // search that keeps nothing leaves updates showing.
        get {
            var shown = Shown;
            if (shown.Count == 0 || shown.Any(category => category.Key == _category)) {
                return _category;
            }

            return shown[0].Key;
        }
    }

    /// <summary>The name of the open page, shown as its heading.</summary>
    private string PageName => Page == Updates ? Text["Settings_Updates"] : Text["Settings_Appearance"];

    /// <summary>What the last check came back with, said in words.</summary>
    private string? CheckText => _check switch {
        { Outcome: UpdateCheckOutcome.Available, Update: { } update } => Text["Settings_Available", update.Version].Value,
        { Outcome: UpdateCheckOutcome.UpToDate } when Offer.CurrentVersion is { } version => Text["Settings_UpToDate", version].Value,
        { Outcome: UpdateCheckOutcome.UpToDate } => Text["Settings_UpToDateNoVersion"].Value,
        { Outcome: UpdateCheckOutcome.Failed } => Text["Settings_CheckFailed"].Value,
        _ => null
    };

    /// <summary>When the channel last looked, formatted the way the machine has it set to.</summary>
    private string? LastCheckText => Offer.LastChecked is { } last
        ? Text["Settings_LastCheck", TimeZoneInfo.ConvertTime(last, Time.LocalTimeZone).ToString("g", CultureInfo.CurrentCulture)]
            .Value
        : null;

    /// <summary>Everything shown, chosen as settings rather than as markup.</summary>
    private SettingsView Chosen => new() {
        Theme = _theme switch {
            "light" => ThemePreference.Light,
            "dark" => ThemePreference.Dark,
            TheLightHeader => ThemePreference.LightWithLightHeader,
            _ => ThemePreference.System
        },
        Density = _density,
        Culture = _language == TheSystem ? null : _language,
        UpdateChannel = _channel
    };

    /// <summary>
    /// Drives the Apply button and decides whether OnInitializedAsync may replace what is shown.
    /// </summary>
    private bool Changed => Chosen != _saved;

    /// <summary>Stops listening to the update offer and cancels whatever this dialog is still waiting on.</summary>
    public void Dispose() {
        // Removed first so the offer no longer calls Repaint on a disposed component.
        Offer.Checked -= Repaint;

        // Cancelling before disposing lets any awaiting query, check or save end with a
        // cancellation that its catch filter recognises.
        _leaving.Cancel();
        _leaving.Dispose();
    }

    protected override void OnInitialized() {
        // The settings already held are shown at once, before the stored ones have been read.
        Show(State.Current);

        // Repaint goes through InvokeAsync, so the event may be raised from outside the renderer's
        // context.
        Offer.Checked += Repaint;
    }

    protected override async Task OnInitializedAsync() {
        try {
            // The query can finish after the user has already started changing choices.
            var current = await Dispatcher.QueryAsync(new GetAppSettings(), _leaving.Token);

            // If anything was already changed, the loaded settings are dropped so the edits are
            // kept, and _saved stays State.Current. A cancellation not caused by closing still
            // propagates.
            if (!Changed) {
                Show(current);
            }
        } catch (OperationCanceledException) when (_leaving.IsCancellationRequested) {
            // The dialog was closed before the settings came back.
        }
    }

    /// <summary>
    /// Sequence numbers are fixed per call site so Blazor's diffing can match frames between
    /// renders. Submitting the dialog runs OkAsync, and cancelling it runs OnClose without saving.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder) {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "settings-dialog");
        builder.OpenComponent<Dialog>(2);
        builder.AddComponentParameter(3, "Title", Text["Settings_Title"].Value);
        builder.AddComponentParameter(4, "Width", TheWidth);
        builder.AddComponentParameter(5, "Sectioned", true);
        builder.AddComponentParameter(6, "SizeKey", "settings");
        builder.AddComponentParameter(7, "MinimumWidth", TheWidth);
        builder.AddComponentParameter(8, "MinimumHeight", TheLeastHeight);
        builder.AddComponentParameter(9, "OnSubmit", EventCallback.Factory.Create(this, OkAsync));
        builder.AddComponentParameter(10, "OnCancel", EventCallback.Factory.Create(this, OnClose));
        // The body and the buttons are passed as render fragments, so they are rebuilt on every
        // render of this component.
        builder.AddAttribute(11, "ChildContent", (RenderFragment)RenderBody);
        builder.AddAttribute(12, "Buttons", (RenderFragment)RenderButtons);
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>The categories beside the open page.</summary>
    private void RenderBody(RenderTreeBuilder builder) {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "settings");
        // The categories and the page are separate fragments, each with its own sequence numbers
        // starting at 0.
        builder.AddContent(2, (RenderFragment)RenderCategories);
        builder.AddContent(3, (RenderFragment)RenderPage);
        builder.CloseElement();
    }

    /// <summary>The search field over the categories it keeps, or a notice where it keeps none.</summary>
    private void RenderCategories(RenderTreeBuilder builder) {
        builder.OpenElement(0, "nav");
        builder.AddAttribute(1, "class", "settings-categories");
        builder.AddAttribute(2, "aria-label", Text["Settings_Categories"].Value);

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "settings-search");
        builder.OpenComponent<SearchField>(5);
        builder.AddComponentParameter(6, "Value", _search);
        builder.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<string>(this, Search));
        builder.AddComponentParameter(8, "Placeholder", Text["Settings_Search"].Value);
        builder.AddComponentParameter(9, "aria-label", Text["Settings_Search"]);
        builder.CloseComponent();
        builder.CloseElement();

        // Shown is rebuilt on each read, so the tree and the notice always reflect the current
        // search.
        if (Shown.Count == 0) {
            builder.OpenElement(10, "p");
            builder.AddAttribute(11, "class", "settings-no-match");
            builder.AddAttribute(12, "data-state", "no-match");
            builder.AddContent(13, Text["Settings_NoMatch"].Value);
            builder.CloseElement();
        } else {
            builder.OpenComponent<Tree>(14);
            builder.AddComponentParameter(15, "Id", IdOf("categories"));
            builder.AddComponentParameter(16, "Label", Text["Settings_Categories"].Value);
            builder.AddComponentParameter(17, "Items", Shown);
            // Page is used rather than _category, so the highlighted item is always the page
            // actually open.
            builder.AddComponentParameter(18, "Selected", Page);
            builder.AddComponentParameter(19, "SelectedChanged", EventCallback.Factory.Create<string>(this, Select));
            builder.CloseComponent();
        }

        builder.CloseElement();
    }

    /// <summary>The open page under its heading.</summary>
    private void RenderPage(RenderTreeBuilder builder) {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "settings-page");
        // The heading's id gives the section its accessible name.
        builder.AddAttribute(2, "aria-labelledby", IdOf("path"));

        builder.OpenElement(3, "h3");
        builder.AddAttribute(4, "id", IdOf("path"));
        builder.AddAttribute(5, "class", "settings-path");
        builder.AddContent(6, PageName);
        builder.CloseElement();

        // Any page key other than updates falls back to appearance, as PageName does.
        if (Page == Updates) {
            builder.AddContent(7, (RenderFragment)RenderUpdates);
        } else {
            builder.AddContent(8, (RenderFragment)RenderAppearance);
        }

        builder.CloseElement();
    }

    /// <summary>The channel, the check and what the check came back with.</summary>
    private void RenderUpdates(RenderTreeBuilder builder) {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "settings-form");
        builder.OpenComponent<LabelledInput>(2);
        builder.AddComponentParameter(3, "Label", Text["Settings_Channel"].Value);
        builder.AddComponentParameter(4, "For", IdOf("channel"));
        // The nested fragment has its own builder, so its sequence numbers restart at 0.
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(field => {
            field.OpenElement(0, "div");
            field.AddAttribute(1, "class", "settings-field");
            field.OpenComponent<Dropdown>(2);
            field.AddComponentParameter(3, "id", IdOf("channel"));
            field.AddComponentParameter(4, "Options", TheChannels);
            field.AddComponentParameter(5, "Value", _channel.ToString());
            field.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<string>(this, ChooseChannel));
            // In the browser host the dropdown is disabled, and its hint shows the reason in place
            // of the usual channel hint.
            field.AddComponentParameter(7, "Disabled", UnavailableInTheDemo is not null);
            field.CloseComponent();
            field.OpenComponent<Hint>(8);
            field.AddAttribute(9, "ChildContent", Words(UnavailableInTheDemo ?? Text["Settings_ChannelHint"].Value));
            field.CloseComponent();
            field.CloseElement();
        }));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "settings-check");

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "settings-check-action");
        // Showing a loader instead of the button keeps a second click from starting another check
        // while one runs.
        if (_checking) {
            builder.OpenComponent<Loader>(10);
            builder.CloseComponent();
        } else {
            builder.OpenComponent<Button>(11);
            builder.AddComponentParameter(12, "Disabled", UnavailableInTheDemo is not null);
            builder.AddComponentParameter(13, "OnClick", EventCallback.Factory.Create(this, CheckNowAsync));
            builder.AddAttribute(14, "ChildContent", Words(Text["Settings_CheckNow"].Value));
            builder.CloseComponent();
        }
        builder.CloseElement();

        if (UnavailableInTheDemo is { } unavailable) {
            builder.OpenElement(15, "span");
            builder.AddAttribute(16, "class", "settings-unavailable");
            builder.OpenComponent<Hint>(17);
            builder.AddAttribute(18, "ChildContent", Words(unavailable));
            builder.CloseComponent();
            builder.CloseElement();
        }

        // The result is hidden during a check so the previous outcome never sits beside the
        // loader; role "status" lets assistive technology announce it.
        if (!_checking && CheckText is { } result) {
            builder.OpenElement(19, "span");
            builder.AddAttribute(20, "class", "settings-update-result");
            builder.AddAttribute(21, "role", "status");
            builder.OpenComponent<Hint>(22);
            builder.AddAttribute(23, "ChildContent", Words(result));
            builder.CloseComponent();
            builder.CloseElement();
        }

        builder.CloseElement();

        // The last-check time is shown only where checking is available.
        if (UnavailableInTheDemo is null && LastCheckText is { } lastCheck) {
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "settings-last-check");
            builder.OpenComponent<Hint>(26);
            builder.AddAttribute(27, "ChildContent", Words(lastCheck));
            builder.CloseComponent();
            builder.CloseElement();
        }
    }

    /// <summary>The theme, the density and the language.</summary>
    private void RenderAppearance(RenderTreeBuilder builder) {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "settings-form");

        builder.OpenComponent<LabelledInput>(2);
        builder.AddComponentParameter(3, "Label", Text["Settings_Theme"].Value);
        builder.AddComponentParameter(4, "For", IdOf("theme"));
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(field => {
            field.OpenComponent<Dropdown>(0);
            field.AddComponentParameter(1, "id", IdOf("theme"));
            field.AddComponentParameter(2, "Options", TheThemes);
            field.AddComponentParameter(3, "Value", _theme);
            field.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<string>(this, ChooseTheme));
            field.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<LabelledInput>(6);
        builder.AddComponentParameter(7, "Label", Text["Settings_Density"].Value);
        // Density is labelled through an id and LabelledBy rather than For, because it is a
        // segmented control, not a single input.
        builder.AddComponentParameter(8, "LabelId", IdOf("density"));
        builder.AddAttribute(9, "ChildContent", (RenderFragment)(field => {
            field.OpenComponent<SegmentedControl<DensityPreference>>(0);
            // The casts give the parameters declared types; a method group such as NameOf cannot
            // be passed as an object without a delegate type.
            field.AddComponentParameter(1, "Options", (IReadOnlyList<DensityPreference>)TheDensities);
            field.AddComponentParameter(2, "TextOf", (Func<DensityPreference, string>)NameOf);
            field.AddComponentParameter(3, "Value", _density);
            field.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<DensityPreference>(this, ChooseDensity));
            field.AddComponentParameter(5, "LabelledBy", IdOf("density"));
            field.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<LabelledInput>(10);
        builder.AddComponentParameter(11, "Label", Text["Settings_Language"].Value);
        builder.AddComponentParameter(12, "For", IdOf("language"));
        builder.AddAttribute(13, "ChildContent", (RenderFragment)(field => {
            field.OpenElement(0, "div");
            field.AddAttribute(1, "class", "settings-field");
            field.OpenComponent<Dropdown>(2);
            field.AddComponentParameter(3, "id", IdOf("language"));
            field.AddComponentParameter(4, "Options", TheLanguages);
            field.AddComponentParameter(5, "Value", _language);
            field.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<string>(this, ChooseLanguage));
            field.CloseComponent();
            field.OpenComponent<Hint>(7);
            field.AddAttribute(8, "ChildContent", Words(Text["Settings_LanguageHint"].Value));
            field.CloseComponent();
            field.CloseElement();
        }));
        builder.CloseComponent();

        builder.CloseElement();
    }

    /// <summary><b>Cancel</b>, <b>Apply</b> and <b>Ok</b>.</summary>
    private void RenderButtons(RenderTreeBuilder builder) {
        // Cancel only closes; the choices are dropped with the component.
        builder.OpenComponent<Button>(0);
        builder.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create(this, OnClose));
        builder.AddAttribute(2, "ChildContent", Words(Text["Settings_Cancel"].Value));
        builder.CloseComponent();

        builder.OpenComponent<Button>(3);
        // Apply is enabled only when the choices differ from the last saved settings and no save
        // is running.
        builder.AddComponentParameter(4, "Disabled", !Changed || _saving);
        builder.AddComponentParameter(5, "OnClick", EventCallback.Factory.Create(this, ApplyAsync));
        builder.AddAttribute(6, "ChildContent", Words(Text["Settings_Apply"].Value));
        builder.CloseComponent();

        // Ok has no OnClick of its own; it is a submit button, and the dialog's OnSubmit is wired
        // to OkAsync.
        builder.OpenComponent<Button>(7);
        builder.AddComponentParameter(8, "Variant", ButtonVariant.Primary);
        builder.AddComponentParameter(9, "Submit", true);
        // Ok stays enabled with nothing changed; ApplyAsync then returns at once and the dialog
        // just closes.
        builder.AddComponentParameter(10, "Disabled", _saving);
        builder.AddAttribute(11, "ChildContent", Words(Text["Settings_Ok"].Value));
        builder.CloseComponent();
    }

    /// <summary>A piece of text as a component's content.</summary>
    private static RenderFragment Words(string text) => content => content.AddContent(0, text);

    /// <summary>Restores every choice from a set of settings.</summary>
    private void Show(SettingsView settings) {
        // Storing the shown settings as saved makes Changed false right after a restore.
        _saved = settings;

        _theme = settings.Theme switch {
            ThemePreference.Light => "light",
            ThemePreference.Dark => "dark",
            ThemePreference.LightWithLightHeader => TheLightHeader,
            _ => TheSystem
        };

        _density = settings.Density;
        // Culture is non-null in the true branch, since it equalled one of the culture keys.
        _language = Languages.Any(language => language.Culture == settings.Culture) ? settings.Culture! : TheSystem;
        _channel = settings.UpdateChannel;
    }

    /// <summary>One element's id, made from the one id of this dialog.</summary>
    private string IdOf(string part) => $"{_id}-{part}";

    /// <summary>Whether any of the words match what has been searched for; with nothing searched for, everything stays.</summary>
    private bool Kept(params string[] texts) => _search.Length == 0 || texts.Any(Holds);

    /// <summary>Whether a word matches what has been searched for, ignoring case and diacritics.</summary>
    private bool Holds(string text) => CultureInfo.CurrentCulture.CompareInfo.IndexOf(
        text,
        _search.Trim(),
        CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace) >= 0;

    /// <summary>
    /// Only the text changes; Shown and Page work out the kept categories and the open page on the
    /// next render, and _category is left alone.
    /// </summary>
    private void Search(string search) => _search = search;

    /// <summary>Moves to a category; a cleared selection leaves the page where it was.</summary>
    private void Select(string? key) => _category = key ?? _category;

    /// <summary>
    /// The key is one of TheThemes' keys, which Chosen maps back to a ThemePreference, with
    /// anything unknown becoming System.
    /// </summary>
    private void ChooseTheme(string key) => _theme = key;

    private void ChooseDensity(DensityPreference density) => _density = density;

    /// <summary>A density, said in words where the segmented control prints its name.</summary>
    private string NameOf(DensityPreference density) => density == DensityPreference.Compact ? Text["Settings_DensityCompact"] : Text["Settings_DensityComfortable"];

    /// <summary>Chooses a language by the key the dropdown offered.</summary>
    private void ChooseLanguage(string key) => _language = key;

    /// <summary>Chooses a channel; only the two the dropdown offered are, so the parse has nothing to get wrong with.</summary>
    private void ChooseChannel(string key) => _channel = Enum.Parse<UpdateChannelPreference>(key);

    /// <summary>
    ///     Asks now; the answer comes right here, and to everything else listening to the <see cref="UpdateOffer" /> too.
    /// </summary>
    private async Task CheckNowAsync() {
        // Guards against a second check while one runs, and against checking in the browser host
        // where the button is disabled.
        if (_checking || UnavailableInTheDemo is not null) {
            return;
        }

        // Set before the await so the render that happens while waiting shows the loader.
        _checking = true;

        try {
            // The outcome is kept in _check for CheckText; the offer's Checked event also repaints
            // through Repaint.
            _check = await Offer.CheckNowAsync(_leaving.Token);
        } catch (OperationCanceledException) when (_leaving.IsCancellationRequested) {
            // The dialog was closed while the check was still running.
            return;
        } finally {
            // Runs on success, failure and cancellation alike, so the button always comes back.
            _checking = false;
        }
    }

    /// <summary>Asks this dialog to be drawn again.</summary>
    private void Repaint() => InvokeAsync(StateHasChanged);

    /// <summary>Saves what the window shows; what <b>Ok</b> does before it closes.</summary>
    private async Task ApplyAsync() {
        // Returns without sending when nothing differs, which is the path Ok takes with nothing
        // changed.
        if (!Changed || _saving) {
            return;
        }

        _saving = true;

        try {
            // Taken once, so the same settings are sent and recorded even if choices change during
            // the await.
            var chosen = Chosen;

            await Dispatcher.SendAsync(new SaveAppSettings(chosen), _leaving.Token);

            // Reached only after a successful send. If the send throws, _saved is untouched, Apply
            // stays enabled, and the exception, cancellation included, propagates.
            _saved = chosen;
        } finally {
            // Cleared in finally so a failed save does not leave the buttons disabled.
            _saving = false;
        }
    }

    /// <summary>Saves and closes; <b>Ok</b>.</summary>
    private async Task OkAsync() {
        // Ignores Ok while a save from Apply is still running.
        if (_saving) {
            return;
        }

        // If the save throws, OnClose is never reached and the dialog stays open.
        await ApplyAsync();
        await OnClose.InvokeAsync();
    }
}
