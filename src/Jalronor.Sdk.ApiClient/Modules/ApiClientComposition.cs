/*
 * Collects, through chained fluent calls, which API clients, session store and feature switches
 * the ApiClient module should get, then builds an ApiClientModule from that state in CreateModule.
 * Each With or Without method sets one field and returns the same instance. Client and the
 * session-store methods store registration delegates instead of touching a service collection, so
 * nothing is registered while the composition is being built. Calls may come in any order, but the
 * last session-store call replaces earlier ones.
 */
using Jalronor.Sdk.ApiClient.DependencyInjection;
using Jalronor.Sdk.ApiClient.Sessions;
using Jalronor.Sdk.Composition.Modules;
using Microsoft.Extensions.DependencyInjection;
using Refit;

namespace Jalronor.Sdk.ApiClient.Modules;

public sealed class ApiClientComposition : ModuleComposition
{
    /// <summary>
    /// Holds one entry per API type, because Client&lt;TApi&gt; skips types already present.
    /// </summary>
    private readonly List<ApiClientRegistration> _clients = [];
    /// <summary>
    /// Only one session-store delegate is kept, so each UsingSessionStore or
    /// UsingSecretSessionStore call replaces the previous one; null means none was chosen.
    /// </summary>
    private Action<IServiceCollection>? _registerSessionStore;
    /// <summary>
    /// Accept-Language and resilience start enabled and the shown methods can only turn them off,
    /// while the feature switches below start false.
    /// </summary>
    private bool _sendAcceptLanguage = true;
    private bool _resilience = true;
    private bool _identity;
    private bool _members;
    private bool _tenants;
    private bool _federation;
    private bool _entitlements;
    private bool _billing;
    private bool _settings;
    private bool _storage;
    private bool _apps;

    public override string HostName => "ApiClient";
    internal IReadOnlyCollection<ApiClientRegistration> Clients => _clients;
    internal Action<IServiceCollection>? SessionStore => _registerSessionStore;
    internal bool SendAcceptLanguage => _sendAcceptLanguage;
    internal bool Resilience => _resilience;
    internal bool Identity => _identity;
    internal bool Members => _members;
    internal bool Tenants => _tenants;
    internal bool Federation => _federation;
    internal bool Entitlements => _entitlements;
    internal bool Billing => _billing;
    internal bool Settings => _settings;
    internal bool Storage => _storage;
    internal bool Apps => _apps;

    public ApiClientComposition Client<TApi>() where TApi : class
    {
        // The duplicate check compares exact types, so calling Client<IMembersClient>() twice
        // keeps one registration and the second call returns without change.
        if (_clients.Any(client => client.Api == typeof(TApi)))
        {
            return this;
        }

        // The Register delegate captures TApi and runs only when it is later invoked with a
        // service collection and settings.
        _clients.Add(new()
        {
            Api = typeof(TApi),
            Register = (services, settings) => services.AddRefitGeneratedClient<TApi>(settings)
        });
        return this;
    }

    public ApiClientComposition UsingSessionStore<TStore>() where TStore : class, IApiSessionStore
    {
        // TStore is registered as a singleton behind IApiSessionStore, so the container shares one
        // instance.
        _registerSessionStore = services => services.AddSingleton<IApiSessionStore, TStore>();
        return this;
    }

    public ApiClientComposition UsingSecretSessionStore(string key)
    {
        // Null, empty or whitespace keys throw here, before any delegate is stored.
        ArgumentException.ThrowIfNullOrWhiteSpace(key);
        _registerSessionStore = services => services.AddSecretApiSessionStore(key);
        return this;
    }

    public ApiClientComposition UsingSessionStore(IApiSessionStore store)
    {
        ArgumentNullException.ThrowIfNull(store);
        // The given instance itself becomes the IApiSessionStore singleton.
        _registerSessionStore = services => services.AddSingleton(store);
        return this;
    }

    public ApiClientComposition WithIdentity()
    {
        _identity = true;
        return this;
    }

    public ApiClientComposition WithMembers()
    {
        _members = true;
        return this;
    }

    public ApiClientComposition WithTenants()
    {
        _tenants = true;
        return this;
    }

    public ApiClientComposition WithFederation()
    {
        _federation = true;
        return this;
    }

    public ApiClientComposition WithEntitlements()
    {
        _entitlements = true;
        return this;
    }

    public ApiClientComposition WithBilling()
    {
        _billing = true;
        return this;
    }

    public ApiClientComposition WithSettings()
    {
        _settings = true;
        return this;
    }

    public ApiClientComposition WithStorage()
    {
        _storage = true;
        return this;
    }

    public ApiClientComposition WithApps()
    {
        _apps = true;
        return this;
    }

    public ApiClientComposition WithoutAcceptLanguage()
    {
        _sendAcceptLanguage = false;
        return this;
    }

    public ApiClientComposition WithoutResilience()
    {
        _resilience = false;
        return this;
    }

    /// <summary>
    /// The spread copies the client list, so Client calls made after the module is built do not
    /// change it, and the flags are copied by value.
    /// </summary>
    protected override IModule CreateModule() => new ApiClientModule
    {
        Clients = [.. _clients],
        SessionStore = _registerSessionStore,
        SendAcceptLanguage = _sendAcceptLanguage,
        Resilience = _resilience,
        Identity = _identity,
        Members = _members,
        Tenants = _tenants,
        Federation = _federation,
        Entitlements = _entitlements,
        Billing = _billing,
        Settings = _settings,
        Storage = _storage,
        Apps = _apps
    };
}
