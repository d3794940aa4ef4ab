using BriroTor.Ui.Components.Overlays;
using Jalronor.Sdk.ApiClient.ProductAccess;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;

namespace BriroTor.Ui.Components.Account;

/// <summary>
/// The signed-in person in the main toolbar: their name, and a menu that signs them out.
/// </summary>
public sealed partial class AccountMenu : ComponentBase
{
    private const string SignOutKey = "sign-out";

    private readonly string _id = $"account-menu-{Guid.NewGuid():N}";
    private bool _open;

    /// <summary>Fires when the person chooses to sign out.</summary>
    [Parameter]
    public EventCallback OnSignOut { get; set; }

    [Inject] private ProductAccess Account { get; set; } = null!;
    [Inject] private IStringLocalizer<AccountMenu> Text { get; set; } = null!;

    private IReadOnlyList<PopupCell> Lines =>
    [
        new PopupLine { Key = SignOutKey, Label = Text["AccountMenu_SignOut"] },
    ];

    private void Toggle() => _open = !_open;

    private void Close() => _open = false;

    private Task ChooseAsync(PopupLine line)
    {
        _open = false;
        return line.Key == SignOutKey ? OnSignOut.InvokeAsync() : Task.CompletedTask;
    }
}
