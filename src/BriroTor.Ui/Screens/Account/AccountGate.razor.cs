/*
 * Gates a page's content on the account's product standing, rendering sign-in, verification or
 * error states until access is decided. After the first render it asks the account service for the
 * standing and shows a full-screen loader only if the answer is still pending after LoaderDelay.
 * Sign-in, check-again and resend handlers share one busy flag, so only one of them runs at a
 * time. Each handler updates the standing or a localized message. A sign-out event from the
 * account service resets every field and returns to the root page.
 */
using BriroTor.Application.Updates;
using BriroTor.Ui.Components.Account;
using BriroTor.Ui.Components.Feedback;
using BriroTor.Ui.Components.Shell;
using BriroTor.Ui.Primitives.Actions;
using BriroTor.Ui.Primitives.Feedback;
using Jalronor.Sdk.ApiClient;
using Jalronor.Sdk.ApiClient.ProductAccess;
using Jalronor.Sdk.Identity.Contracts;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;

namespace BriroTor.Ui.Screens.Account;

public sealed partial class AccountGate : ComponentBase, IDisposable
{
    /// <summary>
    /// How long the gate waits before hiding behind the full-screen loader, so a few-hundred-millisecond
    /// silent refresh does not spend a moment painting a loader only to replace it.
    /// </summary>
    public static readonly TimeSpan LoaderDelay = TimeSpan.FromMilliseconds(300);

    private ProductStanding _standing;
    private bool _loaderShown;
    private bool _busy;
    private string? _refusal;
    private string? _resent;

    // The page's content, shown once the account allows the host to show its own UI.
    [Parameter] public RenderFragment? ChildContent { get; set; }

    [Inject] private ProductAccess Account { get; set; } = null!;
    [Inject] private JalronorSite Site { get; set; } = null!;
    [Inject] private UpdateOffer Offer { get; set; } = null!;
    [Inject] private NavigationManager Navigation { get; set; } = null!;
    [Inject] private TimeProvider Clock { get; set; } = null!;
    [Inject] private IStringLocalizer<AccountGate> Text { get; set; } = null!;

    // The text shown inside the resend notice.
    private RenderFragment? Resent => _resent is null
        ? null
        : builder =>
        {
            builder.AddContent(0, _resent);
        };

    /// <summary>
    /// Any standing not listed here maps to "checking".
    /// </summary>
    private string StateName => _standing switch
    {
        ProductStanding.SignedOut => "signed-out",
        ProductStanding.NoPlan => "no-plan",
        ProductStanding.Unverified => "unverified",
        ProductStanding.Unreachable => "unreachable",
        _ => "checking",
    };

    public void Dispose()
    {
        // Detaches the handler so the account service stops calling back into this component once
        // it is disposed.
        Account.SignedOut -= SignedOutAsync;
    }

    protected override void OnInitialized()
    {
        Account.SignedOut += SignedOutAsync;
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // The standing is fetched only once, and later renders reuse _standing.
        if (!firstRender)
        {
            return;
        }

        var deciding = Account.StandingAsync();
        var waited = Task.Delay(LoaderDelay, Clock);

        // WhenAny can return the delay even when both tasks have finished, so IsCompleted is
        // checked before showing the loader. Once shown, the loader stays for at least one more
        // LoaderDelay. For example, a 350 ms answer shows it at 300 ms and keeps it until about
        // 600 ms.
        if (await Task.WhenAny(deciding, waited) == waited && !deciding.IsCompleted)
        {
            _loaderShown = true;
            StateHasChanged();
            await Task.WhenAll(deciding, Task.Delay(LoaderDelay, Clock));
        }

        _standing = await deciding;
        _loaderShown = false;
        StateHasChanged();
    }

    private async Task SignInAsync(SignInRequest request)
    {
        // A click while another action is pending is dropped, not queued.
        if (_busy)
        {
            return;
        }

        _busy = true;
        _refusal = null;

        try
        {
            var answer = await Account.SignInAsync(request);

            // No refusal clears the message. Unlisted refusals prefer the server's detail and fall
            // back to generic text.
            _refusal = answer.Refusal switch
            {
                null => null,
                ProductRefusal.Unreachable => Text["Gate_SignIn_Unreachable"],
                ProductRefusal.InvalidCredential => Text["Gate_SignIn_InvalidCredential"],
                _ => answer.Detail ?? Text["Gate_SignIn_Refused"],
            };

            // The standing is read back from the service instead of from the answer.
            _standing = Account.Standing;
        }
        finally
        {
            _busy = false;
        }
    }

    private async Task CheckAgainAsync()
    {
        if (_busy)
        {
            return;
        }

        _busy = true;

        try
        {
            // Clears the old resend notice so it does not outlive a fresh check.
            _resent = null;
            _standing = await Account.CheckAgainAsync();
        }
        finally
        {
            _busy = false;
        }
    }

    private async Task ResendAsync()
    {
        if (_busy)
        {
            return;
        }

        _busy = true;

        try
        {
            var answer = await Account.ResendVerificationAsync();

            // Success shows the resent notice, while being unreachable reuses the unreachable
            // screen text.
            _resent = answer.Refusal switch
            {
                ProductRefusal.Unreachable => Text["Gate_Unreachable_Text"],
                null => Text["Gate_Unverified_Resent"],
                _ => answer.Detail ?? Text["Gate_Unverified_NotResent"].Value,
            };
        }
        finally
        {
            _busy = false;
        }
    }

    private Task SignOutAsync() => Account.SignOutAsync();

    private async Task SignedOutAsync()
    {
        _standing = ProductStanding.SignedOut;
        _refusal = null;
        _resent = null;
        // Clearing _busy unlocks the actions even if a call was still pending when sign-out
        // arrived.
        _busy = false;

        Navigation.NavigateTo("/");
        // The event may arrive outside the renderer's context, so the re-render is marshalled
        // through InvokeAsync.
        await InvokeAsync(StateHasChanged);
    }
}
