/*
 * Starts the account service host on a free port with one known account, and builds a validated
 * provider. In it, product access reads its base address from configuration and keeps its session
 * in the preview machine's secret store. xUnit makes a new instance for each test, so each test
 * gets its own service and provider. Each Access call resolves ProductAccess from a new scope. A
 * later call therefore shows what persisted in the stored session, not state held by one instance.
 */
using Jalronor.Sdk.ApiClient.DependencyInjection;
using Jalronor.Sdk.ApiClient.ProductAccess;
using Jalronor.Sdk.ApiClient.Sessions;
using Jalronor.Sdk.Desktop.DependencyInjection;
using Jalronor.Sdk.Identity.Contracts;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Stubs.AccountService;

namespace Jalronor.Sdk.Tests;

/// <summary>The product's sign-in and licence check, as AddProductAccess wires it, against the account-service stand-in.</summary>
public sealed class ProductAccessTests : IAsyncLifetime
{
    private const string Email = "ana@example.test";
    private const string Password = "correct horse battery";

    /// <summary>
    /// Port 0 lets the host bind any free port; the bound address is read from Urls after
    /// StartAsync.
    /// </summary>
    private readonly WebApplication _service = AccountServiceHost.Build(["--port", "0", "--email", Email, "--password", Password]);
    private ServiceProvider _provider = null!;

    public async Task InitializeAsync()
    {
        await _service.StartAsync();
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["ApiClient:BaseAddress"] = _service.Urls.Single(),
            ["ApiClient:Resilience:RetryDelay"] = "00:00:00.010",
            ["Site:BaseAddress"] = "http://127.0.0.1/",
        }).Build();

        var services = new ServiceCollection().AddSingleton<IConfiguration>(configuration).AddLogging();
        services.AddDesktopPreviewMachine("Jalronor.Sdk.Tests");
        // The session store is the secret-backed one, under the key "tests.session", which the
        // tests read directly.
        services.AddProductAccess(configuration, "garvotec", "garvotec.sync", s => s.AddSecretApiSessionStore("tests.session"));
        // Validating on build and on scope use makes a missing or mis-scoped registration fail
        // here rather than inside a test.
        _provider = services.BuildServiceProvider(new ServiceProviderOptions { ValidateOnBuild = true, ValidateScopes = true });
    }

    public async Task DisposeAsync()
    {
        await _provider.DisposeAsync();
        await _service.DisposeAsync();
    }

    private ProductAccess Access() => _provider.CreateScope().ServiceProvider.GetRequiredService<ProductAccess>();

    private static SignInRequest Credential(string password) => new() { Email = Email, Password = password };

    [Fact]
    public async Task With_no_stored_session_the_holder_is_signed_out()
    {
        Assert.Equal(ProductStanding.SignedOut, await Access().StandingAsync());
    }

    [Fact]
    public async Task A_wrong_password_is_refused_as_an_invalid_credential()
    {
        var answer = await Access().SignInAsync(Credential("wrong"));

        Assert.Equal(ProductRefusal.InvalidCredential, answer.Refusal);
        // A refused sign-in leaves no session in the store.
        Assert.Null(await _provider.GetRequiredService<IApiSessionStore>().ReadAsync(default));
    }

    [Fact]
    public async Task The_account_signs_in_and_stands_without_a_plan()
    {
        var access = Access();

        var answer = await access.SignInAsync(Credential(Password));

        Assert.Equal(ProductStanding.NoPlan, answer.Standing);
        Assert.Null(answer.Refusal);
        Assert.Equal(Email, access.Person?.Email);
        // A fresh ProductAccess reaches the same standing, so the session persisted through the
        // store.
        Assert.Equal(ProductStanding.NoPlan, await Access().StandingAsync());
    }

    [Fact]
    public async Task A_service_that_is_down_leaves_the_holder_unreachable()
    {
        await Access().SignInAsync(Credential(Password));
        // Once the service is stopped after sign-in, the stored session cannot be checked, and the
        // standing is Unreachable rather than SignedOut.
        await _service.StopAsync();

        Assert.Equal(ProductStanding.Unreachable, await Access().StandingAsync());
    }

    [Fact]
    public async Task Signing_out_clears_the_stored_session()
    {
        var access = Access();
        await access.SignInAsync(Credential(Password));

        await access.SignOutAsync();

        // Both the store and a fresh ProductAccess agree that the session is gone after sign-out.
        Assert.Null(await _provider.GetRequiredService<IApiSessionStore>().ReadAsync(default));
        Assert.Equal(ProductStanding.SignedOut, await Access().StandingAsync());
    }
}
