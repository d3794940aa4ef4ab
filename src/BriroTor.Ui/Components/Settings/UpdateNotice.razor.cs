using BriroTor.Application.Updates;
using BriroTor.Ui.Components.Feedback;
using Jalronor.Sdk.Desktop.Updates;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;

namespace BriroTor.Ui.Components.Settings;

/// <summary>
/// The offered update, over whichever screen is showing: a notice with the update's own action, its
/// release notes and a way to go on without it.
///
/// <para>
/// Being shown starts the periodic check, so the releases are asked only once the account gate lets
/// the content through.</para>
/// </summary>
public sealed class UpdateNotice : ComponentBase, IDisposable
{
    /// <summary>
    /// One id for as long as this notice lives, so the stack keeps its one banner across offers.
    /// </summary>
    private readonly Guid _id = Guid.NewGuid();

    private readonly CancellationTokenSource _leaving = new();
    private bool _expanded;
    private bool _notes;

    [Inject] private UpdateOffer Offer { get; set; } = null!;

    [Inject] private IStringLocalizer<UpdateNotice> Text { get; set; } = null!;

    public void Dispose()
    {
        // The handler goes before the token is cancelled, so a download that ends late never
        // repaints a disposed notice.
        Offer.Changed -= Repaint;

        _leaving.Cancel();
        _leaving.Dispose();
    }

    protected override void OnInitialized()
    {
        Offer.Changed += Repaint;
        Offer.Start();
    }

    /// <summary>
    /// A package of its own is opened; an update the application applies itself is installed, and
    /// can't be started twice while it downloads.
    /// </summary>
    private NotificationAction ActionOf(OfferedUpdate offered) => offered.Update.Mode == DesktopUpdateMode.Download
        ? new NotificationAction
        {
            Label = Text["UpdateNotice_Download"],
            OnClick = EventCallback.Factory.Create(this, () => Offer.DownloadAsync(_leaving.Token)),
        }
        : new NotificationAction
        {
            Label = Text["UpdateNotice_Install"],
            Disabled = offered.Downloading,
            OnClick = EventCallback.Factory.Create(this, () => Offer.ApplyAsync(_leaving.Token)),
        };

    private NotificationItem ItemOf(OfferedUpdate offered, NotificationAction action) => new()
    {
        Id = _id,
        Kind = offered.Failed ? NotificationKind.Error : NotificationKind.Info,
        Title = Text["UpdateNotice_Title", offered.Update.Version],
        Text = offered.Downloading ? Text["UpdateNotice_Downloading", offered.Progress].Value : null,
        Error = offered.Failed ? Text["UpdateNotice_Failed"].Value : null,
        Action = action,
        Links = offered.Update.Notes is null
            ? []
            : [new NotificationLink { Label = Text["UpdateNotice_ReleaseNotes"], OnClick = EventCallback.Factory.Create(this, () => _notes = true) }],
        Expanded = _expanded,
    };

    /// <summary>The offer may change from outside the renderer's context, hence InvokeAsync.</summary>
    private void Repaint() => InvokeAsync(StateHasChanged);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (Offer.Offered is not { } offered) return;

        // The banner and the dialog share the one action, so they cannot drift apart.
        var action = ActionOf(offered);

        builder.OpenComponent<NotificationStack>(0);
        builder.AddComponentParameter(1, "Items", new[] { ItemOf(offered, action) });
        builder.AddComponentParameter(2, "OnDismiss", EventCallback.Factory.Create<Guid>(this, Offer.Dismiss));
        builder.AddComponentParameter(3, "OnExpand", EventCallback.Factory.Create<Guid>(this, () => _expanded = true));
        builder.AddComponentParameter(4, "OnCollapse", EventCallback.Factory.Create<Guid>(this, () => _expanded = false));
        // The cluster window's status bar is not covered; on the welcome screen the notice just sits a little higher.
        builder.AddComponentParameter(5, "AboveStatusBar", true);
        builder.CloseComponent();

        if (_notes)
        {
            builder.OpenComponent<ReleaseNotesDialog>(6);
            builder.AddComponentParameter(7, "Version", offered.Update.Version);
            builder.AddComponentParameter(8, "Notes", offered.Notes ?? string.Empty);
            builder.AddComponentParameter(9, "Action", action);
            builder.AddComponentParameter(10, "OnClose", EventCallback.Factory.Create(this, () => _notes = false));
            builder.CloseComponent();
        }
    }
}
