using Jalronor.Sdk.Application.Dispatching;
using Jalronor.Sdk.Desktop.Links;
using BriroTor.Application.About;
using BriroTor.Ui.Components.Overlays;
using BriroTor.Ui.Components.Shell;
using BriroTor.Ui.Primitives.Actions;
using BriroTor.Ui.Primitives.Feedback;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;

namespace BriroTor.Ui.Components.Settings;

/// <summary>
/// What Garvotec is, what it is made of, and who built the pieces it stands on.
///
/// <para>
/// Reached from the settings gear rather than being a settings page of its own:
/// a version and its licences are something you look at once in a while, and
/// they do not belong in a preference. Kept to one dialog — there is nothing
/// here worth a page, and a single payload avoids a round trip to render a
/// block of plain text.</para>
/// </summary>
public sealed class AboutDialog : ComponentBase
{
    /// <summary>Wide enough for a package name and its licence on one line.</summary>
    private const int TheWidth = 440;

    [Parameter]
    public EventCallback OnClose { get; set; }

    [Inject]
    private IDispatcher Dispatcher { get; set; } = null!;

    [Inject]
    private IExternalLinks Links { get; set; } = null!;

    [Inject]
    private IStringLocalizer<AboutDialog> Text { get; set; } = null!;

    private AboutGarvotec? _about;

    /// <summary>
    /// Runs once per opening; the parent removes the component on close, so each reopening queries
    /// afresh.
    /// </summary>
    protected override async Task OnInitializedAsync() =>
        _about = await Dispatcher.QueryAsync(new GetAboutGarvotec());

    /// <summary>
    /// Opens the licence in the browser. Each row names its licence, so a
    /// notice is something you can follow rather than something that names a
    /// document you cannot reach.
    /// </summary>
    private Task OpenAsync(ThirdPartyNotice notice) =>
        Links.OpenAsync(notice.LicenseAddress);

    private Task CloseAsync() => OnClose.InvokeAsync();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Nothing is drawn until the query has answered, so the dialog appears once, whole, rather
        // than opening empty and growing when the facts arrive.
        if (_about is not { } about) { return; }

        builder.OpenComponent<Dialog>(0);
        builder.AddComponentParameter(1, "Title", Text["AboutDialog_Title"].Value);
        builder.AddComponentParameter(2, "Width", TheWidth);
        // A click outside closes the dialog through the same path as the button, since there is
        // nothing here to lose.
        builder.AddComponentParameter(3, "CancelledByAClickOutside", true);
        builder.AddComponentParameter(4, "OnCancel", EventCallback.Factory.Create(this, CloseAsync));
        // The numbering inside a child fragment starts again at 0 because it is a separate
        // builder, independent of the outer sequence.
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(0, "div");
            content.AddAttribute(1, "class", "about");
            content.OpenComponent<ProductBrand>(2);
            content.CloseComponent();

            content.OpenElement(3, "dl");
            content.AddAttribute(4, "class", "about-facts");
            // Each fact takes its own sequence number, 5 to 9, and keeps it whether or not the
            // commit row is present, so the diff never mistakes the .NET row for the commit row.
            AddFact(content, 5, Text["AboutDialog_Version"].Value, about.Version);
            // A build without a commit gets no row at all, rather than a term beside an empty
            // value.
            if (about.Commit is { } commit)
            {
                AddFact(content, 6, Text["AboutDialog_Commit"].Value, commit);
            }
            AddFact(content, 7, Text["AboutDialog_DotNet"].Value, about.DotNet);
            AddFact(content, 8, Text["AboutDialog_System"].Value,
                Text["AboutDialog_System_Value", about.System, about.Architecture].Value);
            AddFact(content, 9, Text["AboutDialog_Librdkafka"].Value, about.Librdkafka);
            content.CloseElement();

            content.OpenComponent<DialogGroup>(10);
            content.AddComponentParameter(11, "Title", Text["AboutDialog_ThirdParty"].Value);
            content.AddAttribute(12, "ChildContent", (RenderFragment)(group =>
            {
                group.OpenElement(0, "ul");
                group.AddAttribute(1, "class", "about-notices");
                foreach (var notice in about.Notices)
                {
                    group.OpenElement(2, "li");
                    group.AddAttribute(3, "class", "about-notice");
                    // Keyed by package name so rows keep their identity if the list changes; two
                    // notices sharing a name would share a key, which Blazor rejects.
                    group.SetKey(notice.Name);
                    group.OpenComponent<Link>(4);
                    group.AddComponentParameter(5, "External", true);
                    // The lambda captures this iteration's notice, so each link opens its own
                    // licence.
                    group.AddComponentParameter(6, "OnClick", EventCallback.Factory.Create(this, () => OpenAsync(notice)));
                    group.AddAttribute(7, "ChildContent", (RenderFragment)(name => name.AddContent(0, notice.Name)));
                    group.CloseComponent();
                    group.OpenComponent<Hint>(8);
                    group.AddAttribute(9, "ChildContent", (RenderFragment)(license => license.AddContent(0, notice.License)));
                    group.CloseComponent();
                    group.CloseElement();
                }
                group.CloseElement();
            }));
            content.CloseComponent();

            content.CloseElement();
        }));
        builder.AddAttribute(13, "Buttons", (RenderFragment)(buttons =>
        {
            buttons.OpenComponent<Button>(0);
            buttons.AddComponentParameter(1, "Variant", ButtonVariant.Primary);
            buttons.AddComponentParameter(2, "OnClick", EventCallback.Factory.Create(this, CloseAsync));
            buttons.AddAttribute(3, "ChildContent", (RenderFragment)(label => label.AddContent(0, Text["AboutDialog_Close"].Value)));
            buttons.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>One term and its value, each drawn as a hint.</summary>
    private static void AddFact(RenderTreeBuilder builder, int sequence, string term, object? value)
    {
        // The region gives the inner elements their own sequence space, so the fixed 0 to 7
        // numbers here do not collide across several calls from the same parent.
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "about-fact");

        builder.OpenElement(2, "dt");
        builder.OpenComponent<Hint>(3);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(hint => hint.AddContent(0, term)));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(5, "dd");
        builder.OpenComponent<Hint>(6);
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(hint => hint.AddContent(0, value)));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseRegion();
    }
}
