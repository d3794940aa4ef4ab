/*
 * Hosts the account service in this process on a port the system chooses, with the one account
 * these constants describe. The address is read from the running service after start.
 */
using Microsoft.AspNetCore.Builder;
using Stubs.AccountService;

namespace BriroTor.Ui.Tests;

/// <summary>The account-service stand-in (stubs/AccountService) on a free loopback port, holding one account.</summary>
public sealed class AccountStandIn : IAsyncLifetime
{
    public const string Email = "ana@example.test";
    public const string Password = "correct horse battery";

    private readonly WebApplication _service = AccountServiceHost.Build(["--port", "0", "--email", Email, "--password", Password]);

    /// <summary>
    /// Read only after InitializeAsync has started the service, when exactly one URL is bound.
    /// </summary>
    public string Address => _service.Urls.Single();

    public Task InitializeAsync() => _service.StartAsync();

    public async Task DisposeAsync() => await _service.DisposeAsync();
}
