using System.ComponentModel.DataAnnotations;
using Jalronor.Sdk.ApiClient.Addresses;
using Jalronor.Sdk.ApiClient.Apps;
using Jalronor.Sdk.ApiClient.Billing;
using Jalronor.Sdk.ApiClient.Entitlements;
using Jalronor.Sdk.ApiClient.Federation;
using Jalronor.Sdk.ApiClient.Http;
using Jalronor.Sdk.ApiClient.Identity;
using Jalronor.Sdk.ApiClient.Members;
using Jalronor.Sdk.ApiClient.Resilience;
using Jalronor.Sdk.ApiClient.Serialization;
using Jalronor.Sdk.ApiClient.Sessions;
using Jalronor.Sdk.ApiClient.Settings;
using Jalronor.Sdk.ApiClient.Storage;
using Jalronor.Sdk.ApiClient.Tenants;
using Jalronor.Sdk.Composition.DependencyInjection;
using Jalronor.Sdk.Composition.Time;
using Jalronor.Sdk.Desktop.Storage;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using Refit;

namespace Jalronor.Sdk.ApiClient.DependencyInjection;

/// <summary>
/// Adds the Jalronor API client to the composition.
/// </summary>
/// <remarks>
/// <para>
/// The higher clients – identity, members, tenants, federation, entitlements, AppCatalog, settings, storage – are
/// switched on by the application it is composing; further clients join through their own
/// <see cref="ApiClientRegistration"/>. Adding identity hangs the session-renewing handler on every client.
/// </para>
/// <para>
/// <see cref="ApiResiliencePolicy.AddApiResilience"/> is added to every client builder this extension creates,
/// after the session-renewing handler and before the header handlers, and withheld with
/// <c>resilience: false</c> only.
/// </para>
/// </remarks>
public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Adds Jalronor API client.
    /// </summary>
    /// <param name="services">The service collection.</param>
    /// <param name="configuration">The root configuration.</param>
    /// <param name="clients">The further clients to register, one per API.</param>
    /// <param name="sessionStore">How the application keeps the session – memory when absent.</param>
    /// <param name="sendAcceptLanguage">Whether to stamp <c>Accept-Language</c>.</param>
    /// <param name="identity">Whether this application consumes IdentityApi and its session renews.</param>
    /// <param name="resilience">Whether the client answers for a transient fault – <see langword="true"/> by
    /// default.</param>
    /// <param name="members">Whether this application consumes MembersApi – the roster of who belongs, per
    /// tenant and app.</param>
    /// <param name="federation">Whether this application consumes FederationApi – the administrator's own
    /// tenant-level directory sign-in configuration.</param>
    /// <param name="entitlements">Whether this application consumes EntitlementsApi – what it may do and how
    /// much of a metered thing it may consume.</param>
    /// <param name="billing">Whether this application consumes BillingApi – "is this tenant/user's bill or
    /// subscription settled", decided server-side; the app renders the answer, it does not compute it.</param>
    /// <param name="settings">Whether this application consumes SettingsApi – the tenant-scoped, schema-driven
    /// settings.</param>
    /// <param name="storage">Whether this application consumes StorageApi – quotas, upload/download grants.</param>
    /// <param name="tenants">Whether this application consumes TenantsApi – tenants and the people of one,
    /// membership readable per user.</param>
    /// <param name="apps">Whether this application consumes AppCatalogApi – the directory of published apps and
    /// their install state.</param>
    public static IServiceCollection AddApiClient(
        this IServiceCollection services,
        IConfiguration configuration,
        IEnumerable<ApiClientRegistration> clients,
        Action<IServiceCollection>? sessionStore = null,
        bool sendAcceptLanguage = true,
        bool identity = false,
        bool resilience = true,
        bool members = false,
        bool federation = false,
        bool entitlements = false,
        bool billing = false,
        bool settings = false,
        bool storage = false,
        bool tenants = false,
        bool apps = false)
    {
        ArgumentNullException.ThrowIfNull(services);
        ArgumentNullException.ThrowIfNull(configuration);
        ArgumentNullException.ThrowIfNull(clients);

        services.AddAppSettings(by => by.Define<ApiClientOptions>("ApiClient"));
        // The validator registered next joins the data-annotation checks. A bad ApiClient section
        // fails when the host starts, not at the first request.
        services.AddOptions<ApiClientOptions>().Bind(configuration.GetSection("ApiClient")).ValidateDataAnnotations().ValidateOnStart();
        // TryAddEnumerable keeps a second call from adding the same validator twice.
        services.TryAddEnumerable(ServiceDescriptor.Singleton<IValidateOptions<ApiClientOptions>, ApiClientOptionsValidator>());

        services.TryAddSingleton<IApiAddresses, ApiAddresses>();

        // The client's clock: the system clock unless another one was registered first.
        services.AddHttpClient();
        // TryAdd leaves in place any clock the application registered before this call.
        services.TryAddSingleton<TimeProvider>(StorableTimeProvider.System);

        // The application's store is registered before the TryAdd below. A store it adds wins, and
        // the in-memory one fills in only when none was added.
        sessionStore?.Invoke(services);
        services.TryAddSingleton<IApiSessionStore, InMemoryApiSessionStore>();

        services.AddTransient<AcceptLanguageHandler>();
        services.AddTransient<TenantHeaderHandler>();
        services.AddTransient<AccessTokenHandler>();

        var refitSettings = RefitSettings();

        if (entitlements)
        {
            // Every section passes the identity flag through. When identity is on, each client
            // also carries the session-renewing handler.
            AddEntitlements(services, refitSettings, sendAcceptLanguage, identity, resilience);
        }

        if (identity)
        {
            // Identity always carries the renewing handler itself, whatever the flag passed to the
            // other clients.
            AddIdentity(services, refitSettings, sendAcceptLanguage, resilience);
        }

        if (billing)
        {
            AddBilling(services, refitSettings, sendAcceptLanguage, identity, resilience);
        }

        if (members)
        {
            AddMembers(services, refitSettings, sendAcceptLanguage, identity, resilience);
        }

        if (federation)
        {
            AddFederation(services, refitSettings, sendAcceptLanguage, identity, resilience);
        }

        if (settings)
        {
            AddSettings(services, refitSettings, sendAcceptLanguage, identity, resilience);
        }

        if (storage)
        {
            AddStorage(services, refitSettings, sendAcceptLanguage, identity, resilience);
        }

        if (tenants)
        {
            AddTenants(services, refitSettings, sendAcceptLanguage, identity, resilience);
        }

        if (apps)
        {
            AddApps(services, refitSettings, sendAcceptLanguage, identity, resilience);
        }

        // Only the first registration per Api is kept, so the same contract is never registered
        // twice.
        foreach (var client in clients.DistinctBy(client => client.Api))
        {
            client.Register(services, refitSettings)
                .ConfigureHttpClient(ConfigureFromOptions)
                .HangHandlers(sendAcceptLanguage, identity, resilience);
        }

        return services;
    }

    /// <summary>
    /// Adds the secure-storage session store – the one that survives a restart – keyed per application, instead of
    /// the default in-memory one.
    /// </summary>
    public static IServiceCollection AddSecretApiSessionStore(this IServiceCollection services, string key)
    {
        ArgumentNullException.ThrowIfNull(services);
        ArgumentException.ThrowIfNullOrWhiteSpace(key);

        // This is a plain Add, so it replaces any store registered before. Called before
        // AddApiClient, the TryAdd there leaves it in place.
        services.AddSingleton<IApiSessionStore>(
            provider => new SecretApiSessionStore(
                provider.GetRequiredService<ISecretStore>(),
                key,
                provider.GetService<ILogger<SecretApiSessionStore>>() ?? NullLogger<SecretApiSessionStore>.Instance));

        return services;
    }

    private static void AddIdentity(
        IServiceCollection services,
        RefitSettings settings,
        bool sendAcceptLanguage,
        bool resilience)
    {
        // One SessionRenewal is shared by every client's renewing handler.
        services.TryAddSingleton<SessionRenewal>();
        services.AddTransient<RenewingSessionHandler>();

        services.TryAddTransient<IIdentityClient, IdentityClient>();

        services.AddRefitGeneratedClient<IIdentityApi>(settings)
            .ConfigureHttpClient(ConfigureIdentityFromOptions)
            .HangHandlers(sendAcceptLanguage, identity: true, resilience);
    }

    private static void AddMembers(
        IServiceCollection services,
        RefitSettings settings,
        bool sendAcceptLanguage,
        bool identity,
        bool resilience)
    {
        services.TryAddTransient<IMembersClient, MembersClient>();

        services.AddRefitGeneratedClient<IMembersApi>(settings)
            .ConfigureHttpClient(ConfigureMembersFromOptions)
            .HangHandlers(sendAcceptLanguage, identity, resilience);
    }

    private static void AddTenants(
        IServiceCollection services,
        RefitSettings settings,
        bool sendAcceptLanguage,
        bool identity,
        bool resilience)
    {
        services.TryAddTransient<ITenantsClient, TenantsClient>();

        services.AddRefitGeneratedClient<ITenantsApi>(settings)
            .ConfigureHttpClient(ConfigureTenantsFromOptions)
            .HangHandlers(sendAcceptLanguage, identity, resilience);
    }

    private static void AddFederation(
        IServiceCollection services,
        RefitSettings settings,
        bool sendAcceptLanguage,
        bool identity,
        bool resilience)
    {
        services.TryAddTransient<IFederationClient, FederationClient>();

        services.AddRefitGeneratedClient<IFederationApi>(settings)
            .ConfigureHttpClient(ConfigureFederationFromOptions)
            .HangHandlers(sendAcceptLanguage, identity, resilience);
    }

    private static void AddBilling(
        IServiceCollection services,
        RefitSettings settings,
        bool sendAcceptLanguage,
        bool identity,
        bool resilience)
    {
        services.TryAddTransient<IBillingClient, BillingClient>();

        services.AddRefitGeneratedClient<IBillingApi>(settings)
            .ConfigureHttpClient(ConfigureBillingFromOptions)
            .HangHandlers(sendAcceptLanguage, identity, resilience);
    }

    private static void AddEntitlements(
        IServiceCollection services,
        RefitSettings settings,
        bool sendAcceptLanguage,
        bool identity,
        bool resilience)
    {
        services.TryAddSingleton<KeptEntitlements>();
        // The sign-out list resolves the same singleton as KeptEntitlements. Signing out then
        // clears the instance the clients read, not a second copy.
        services.TryAddEnumerable(ServiceDescriptor.Singleton<IClearedOnSignOut, KeptEntitlements>(provider => provider.GetRequiredService<KeptEntitlements>()));
        services.TryAddTransient<IEntitlementsClient, EntitlementsClient>();

        services.AddRefitGeneratedClient<IEntitlementsApi>(settings)
            .ConfigureHttpClient(ConfigureEntitlementsFromOptions)
            .HangHandlers(sendAcceptLanguage, identity, resilience);
    }

    private static void AddSettings(
        IServiceCollection services,
        RefitSettings settings,
        bool sendAcceptLanguage,
        bool identity,
        bool resilience)
    {
        services.TryAddSingleton<KeptSchemas>();
        // As with entitlements, sign-out clears the same KeptSchemas instance the settings client
        // keeps.
        services.TryAddEnumerable(ServiceDescriptor.Singleton<IClearedOnSignOut, KeptSchemas>(provider => provider.GetRequiredService<KeptSchemas>()));
        services.TryAddTransient<ISettingsClient, SettingsClient>();

        services.AddRefitGeneratedClient<ISettingsApi>(settings)
            .ConfigureHttpClient(ConfigureSettingsFromOptions)
            .HangHandlers(sendAcceptLanguage, identity, resilience);
    }

    private static void AddApps(
        IServiceCollection services,
        RefitSettings settings,
        bool sendAcceptLanguage,
        bool identity,
        bool resilience)
    {
        services.TryAddTransient<IAppsClient, AppsClient>();

        services.AddRefitGeneratedClient<IAppsApi>(settings)
            .ConfigureHttpClient(ConfigureAppsFromOptions)
            .HangHandlers(sendAcceptLanguage, identity, resilience);
    }

    private static void AddStorage(
        IServiceCollection services,
        RefitSettings settings,
        bool sendAcceptLanguage,
        bool identity,
        bool resilience)
    {
        services.TryAddTransient<IStorageClient, StorageClient>();

        services.AddRefitGeneratedClient<IStorageApi>(settings)
            .ConfigureHttpClient(ConfigureStorageFromOptions)
            .HangHandlers(sendAcceptLanguage, identity, resilience);
    }

    private static void HangHandlers(
        this IHttpClientBuilder builder,
        bool sendAcceptLanguage,
        bool identity,
        bool resilience)
    {
        if (identity)
        {
            // Added first, so it is the outermost handler. It wraps the resilience pipeline and
            // sees only the final outcome of the retries.
            builder.AddHttpMessageHandler<RenewingSessionHandler>();
        }

        if (resilience)
        {
            builder.AddApiResilience();
        }

        // Inside the retries the policy makes: each attempt passes through the handlers below.
        if (sendAcceptLanguage)
        {
            builder.AddHttpMessageHandler<AcceptLanguageHandler>();
        }

        // The tenant and token headers are stamped on every attempt. A token renewed between
        // retries is then picked up.
        builder.AddHttpMessageHandler<TenantHeaderHandler>();
        builder.AddHttpMessageHandler<AccessTokenHandler>();
    }

    private static RefitSettings RefitSettings()
    {
        return new RefitSettings
        {
            ContentSerializer = new SystemTextJsonContentSerializer(ApiClientSerialization.Json),
            UrlResolution = UrlResolutionMode.Rfc3986,
        };
    }

    // Refit resolves each client's relative request paths
    // against its own base address – and a System.Uri does too, against a BaseAddress its path
    // ends with.
    // Each client is given the sub-address its contract is mapped onto in the API.
    private static void ConfigureFromOptions(IServiceProvider provider, HttpClient client)
    {
        var options = provider.GetRequiredService<IOptions<ApiClientOptions>>().Value;

        // Registered clients get the root with no prefix; their paths are taken as relative to it.
        client.BaseAddress = WithTrailingSlash(RootOf(options));
        client.Timeout = options.Timeout;
    }

    private static void ConfigureIdentityFromOptions(IServiceProvider provider, HttpClient client)
    {
        var options = provider.GetRequiredService<IOptions<ApiClientOptions>>().Value;

        client.BaseAddress = new Uri(WithTrailingSlash(RootOf(options)), options.IdentityPrefix.Trim('/') + "/");
        client.Timeout = options.Timeout;
    }

    private static void ConfigureMembersFromOptions(IServiceProvider provider, HttpClient client)
    {
        var options = provider.GetRequiredService<IOptions<ApiClientOptions>>().Value;

        client.BaseAddress = new Uri(WithTrailingSlash(RootOf(options)), options.MembersPrefix.Trim('/') + "/");
        client.Timeout = options.Timeout;
    }

    private static void ConfigureTenantsFromOptions(IServiceProvider provider, HttpClient client)
    {
        var options = provider.GetRequiredService<IOptions<ApiClientOptions>>().Value;

        client.BaseAddress = new Uri(WithTrailingSlash(RootOf(options)), options.TenantsPrefix.Trim('/') + "/");
        client.Timeout = options.Timeout;
    }

    private static void ConfigureFederationFromOptions(IServiceProvider provider, HttpClient client)
    {
        var options = provider.GetRequiredService<IOptions<ApiClientOptions>>().Value;

        client.BaseAddress = new Uri(WithTrailingSlash(RootOf(options)), options.FederationPrefix.Trim('/') + "/");
        client.Timeout = options.Timeout;
    }

    private static void ConfigureEntitlementsFromOptions(IServiceProvider provider, HttpClient client)
    {
        var options = provider.GetRequiredService<IOptions<ApiClientOptions>>().Value;

        client.BaseAddress = new Uri(WithTrailingSlash(RootOf(options)), options.EntitlementsPrefix.Trim('/') + "/");
        client.Timeout = options.Timeout;
    }

    private static void ConfigureBillingFromOptions(IServiceProvider provider, HttpClient client)
    {
        var options = provider.GetRequiredService<IOptions<ApiClientOptions>>().Value;

        client.BaseAddress = new Uri(WithTrailingSlash(RootOf(options)), options.BillingPrefix.Trim('/') + "/");
        client.Timeout = options.Timeout;
    }

    private static void ConfigureSettingsFromOptions(IServiceProvider provider, HttpClient client)
    {
        var options = provider.GetRequiredService<IOptions<ApiClientOptions>>().Value;

        client.BaseAddress = new Uri(WithTrailingSlash(RootOf(options)), options.SettingsPrefix.Trim('/') + "/");
        client.Timeout = options.Timeout;
    }

    private static void ConfigureAppsFromOptions(IServiceProvider provider, HttpClient client)
    {
        var options = provider.GetRequiredService<IOptions<ApiClientOptions>>().Value;

        client.BaseAddress = new Uri(WithTrailingSlash(RootOf(options)), options.AppsPrefix.Trim('/') + "/");
        client.Timeout = options.Timeout;
    }

    private static void ConfigureStorageFromOptions(IServiceProvider provider, HttpClient client)
    {
        var options = provider.GetRequiredService<IOptions<ApiClientOptions>>().Value;

        client.BaseAddress = new Uri(WithTrailingSlash(RootOf(options)), options.StoragePrefix.Trim('/') + "/");
        client.Timeout = options.Timeout;
    }

    private static Uri RootOf(ApiClientOptions options)
    {
        // Throws when BaseAddress is not absolute. Validation at start should have stopped such a
        // value first.
        return new Uri(options.BaseAddress, UriKind.Absolute);
    }

    private static Uri WithTrailingSlash(Uri root)
    {
        return root.AbsolutePath.EndsWith('/') ? root : new Uri(root.AbsoluteUri + "/", UriKind.Absolute);
    }
}
