using BriroTor.Ui.Primitives.Feedback;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;

namespace BriroTor.Ui.Components.Account;

/// <summary>
/// Signed in, but the account's plan does not include the app: whoever administers billing is sent
/// to subscribe, anyone else is told to ask them; either can check again or sign out.
/// </summary>
public sealed partial class NoPlanPanel : ComponentBase
{
    /// <summary>Whether the person administers the account's billing and can subscribe.</summary>
    [Parameter]
    public bool Administers { get; set; }

    /// <summary>Whether a check is under way; the buttons hold still meanwhile.</summary>
    [Parameter]
    public bool Checking { get; set; }

    /// <summary>Opens the site's subscription page.</summary>
    [Parameter]
    public EventCallback OnSubscribe { get; set; }

    /// <summary>Asks again whether the plan includes the app.</summary>
    [Parameter]
    public EventCallback OnCheckAgain { get; set; }

    [Parameter]
    public EventCallback OnSignOut { get; set; }

    [Inject] private IStringLocalizer<NoPlanPanel> Text { get; set; } = null!;
}
