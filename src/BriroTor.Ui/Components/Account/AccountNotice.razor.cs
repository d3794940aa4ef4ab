using BriroTor.Ui.Components.Feedback;
using Microsoft.AspNetCore.Components;

namespace BriroTor.Ui.Components.Account;

/// <summary>
/// What stands between the person and the app when it is neither a sign-in nor a plan: a title,
/// the reason in a banner, an optional follow-up line and the way on.
/// </summary>
public sealed partial class AccountNotice : ComponentBase
{
    /// <summary>The notice's heading.</summary>
    [Parameter, EditorRequired]
    public required string Title { get; set; }

    /// <summary>The reason, in one or two sentences.</summary>
    [Parameter, EditorRequired]
    public required string Text { get; set; }

    /// <summary>How urgent the reason is; a warning unless set.</summary>
    [Parameter]
    public BannerKind Kind { get; set; } = BannerKind.Warning;

    /// <summary>A follow-up line, e.g. that the email was sent again; nothing when null.</summary>
    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    /// <summary>The buttons that lead on.</summary>
    [Parameter]
    public RenderFragment? Buttons { get; set; }
}
