using BriroTor.Ui.Primitives.Feedback;
using Jalronor.Sdk.Identity.Contracts;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;

namespace BriroTor.Ui.Components.Account;

/// <summary>
/// The sign-in form: email and password, and the site's sign-up and forgotten-password pages.
/// Presentational — the gate signs in with what is submitted and hands back why it was refused.
/// </summary>
public sealed partial class SignInPanel : ComponentBase
{
    private const string TheEmail = "sign-in-email";
    private const string ThePassword = "sign-in-password";

    private string _email = string.Empty;
    private string _password = string.Empty;

    /// <summary>Whether a sign-in is under way; the form holds still meanwhile.</summary>
    [Parameter]
    public bool Sending { get; set; }

    /// <summary>Why the last sign-in was refused; null when it was not.</summary>
    [Parameter]
    public string? Refusal { get; set; }

    /// <summary>Whether the session was ended by the service rather than by the person.</summary>
    [Parameter]
    public bool Ended { get; set; }

    /// <summary>Fires with the email and password submitted.</summary>
    [Parameter]
    public EventCallback<SignInRequest> OnSignIn { get; set; }

    /// <summary>Opens the site's sign-up page.</summary>
    [Parameter]
    public EventCallback OnSignUp { get; set; }

    /// <summary>Opens the site's forgotten-password page.</summary>
    [Parameter]
    public EventCallback OnForgotPassword { get; set; }

    [Inject] private IStringLocalizer<SignInPanel> Text { get; set; } = null!;

    private bool Filled => !string.IsNullOrWhiteSpace(_email) && _password.Length > 0;

    private Task SignInAsync()
    {
        // Enter submits the form even where the button is disabled, so the same guard runs here.
        if (Sending || !Filled)
        {
            return Task.CompletedTask;
        }

        return OnSignIn.InvokeAsync(new SignInRequest { Email = _email.Trim(), Password = _password });
    }
}
