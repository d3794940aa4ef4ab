namespace Jalronor.Sdk.Composition.Modules;

using Jalronor.Sdk.Composition.DependencyInjection;
using Jalronor.Sdk.Composition.Settings;
using Jalronor.Sdk.Composition.Validation;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

/// <summary>
/// Services, Configuration and AddModule forward to the host's scope, so they only work on
/// instances made by Declare.
/// </summary>
public abstract class ModuleComposition : IJalronorCompositionScope
{
    private readonly List<Type> _ports = [];

    private IJalronorCompositionScope? _scope;
    private string? _providerName;
    private Action<IServiceCollection, IConfiguration>? _registerProvider;
    private string? _defaultProviderName;
    private Action<IServiceCollection, IConfiguration>? _registerDefaultProvider;
    private bool _requiresProvider;
    private List<ProviderCandidate>? _candidates;

    /// <summary>
    /// Gets the host whose providers this module composes.
    /// </summary>
    public abstract string HostName { get; }

    /// <inheritdoc/>
    public IServiceCollection Services => this._scope!.Services;

    /// <inheritdoc/>
    public IConfiguration Configuration => this._scope!.Configuration;

    /// <summary>
    /// Records this provider's module against the host's application.
    /// </summary>
    /// <typeparam name="TComposition">The provider's module composition.</typeparam>
    /// <param name="scope">The host's composition scope.</param>
    /// <param name="configure">Declares the provider.</param>
    /// <returns>The host's composition scope.</returns>
    public static IJalronorCompositionScope Declare<TComposition>(
        IJalronorCompositionScope scope,
        Action<TComposition> configure)
        where TComposition : ModuleComposition, new()
    {
        ArgumentNullException.ThrowIfNull(scope);
        ArgumentNullException.ThrowIfNull(configure);

        // The scope is set before configure runs, so configure can already register services and
        // add modules.
        TComposition composition = new()
        {
            _scope = scope,
        };

        configure(composition);
        // This runs after configure, so every provider, candidate and port declared there is taken
        // into account.
        scope.AddModule(composition.BuildModule());

        return scope;
    }

    /// <inheritdoc/>
    public IJalronorCompositionScope AddModule(IModule module)
    {
        ArgumentNullException.ThrowIfNull(module);

        // A module that is already hosted is not wrapped again, so the host dependency is added
        // only once.
        this._scope!.AddModule(module is HostedModule
            ? module
            : new HostedModule { Inner = module, HostName = this.HostName });

        return this;
    }

    /// <summary>
    /// The provider declared for this module, or <see langword="null"/> when the settings choose among candidates.
    /// </summary>
    protected string? ChosenProviderName => this._candidates is not null
        ? null
        : this._providerName ?? this._defaultProviderName;

    /// <summary>
    /// Declares the provider that adapts this module to the interfaces the host expects.
    /// Once the choice is left to the settings, each call adds a candidate instead.
    /// </summary>
    /// <param name="providerName">
    /// The provider's name; active when it is chosen.
    /// </param>
    /// <param name="register">
    /// Registers the provider's <i>implementation</i>.
    /// </param>
    public void UseProvider(string providerName, Action<IServiceCollection, IConfiguration> register)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(providerName);
        ArgumentNullException.ThrowIfNull(register);

        // Candidate names are compared ordinally, and a repeated name throws with that name given
        // as both the existing and the new provider.
        if (this._candidates is not null)
        {
            if (this._candidates.Any(candidate => string.Equals(candidate.Name, providerName, StringComparison.Ordinal)))
            {
                throw new ModuleProviderException(this.HostName, providerName, providerName);
            }

            this._candidates.Add(new ProviderCandidate { Name = providerName, Register = register });

            return;
        }

        // Outside candidate mode only one provider may be declared, and a second call throws
        // naming both.
        if (this._providerName is not null)
        {
            throw new ModuleProviderException(this.HostName, this._providerName, providerName);
        }

        this._providerName = providerName;
        this._registerProvider = register;
    }

    /// <summary>
    /// Declares a provider this module falls back to when no provider is declared
    /// with <see cref="UseProvider"/>; a provider declared there always wins.
    /// </summary>
    /// <param name="providerName">
    /// The provider's name; active when it is chosen.
    /// </param>
    /// <param name="register">
    /// Registers the provider's <i>implementation</i>.
    /// </param>
    protected void UseDefaultProvider(string providerName, Action<IServiceCollection, IConfiguration> register)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(providerName);
        ArgumentNullException.ThrowIfNull(register);

        // A later call replaces the earlier default. The default never becomes a candidate, so it
        // applies only when there are no candidates.
        this._defaultProviderName = providerName;
        this._registerDefaultProvider = register;
    }

    /// <summary>
    /// Makes composing this module fail when no provider has been declared.
    /// </summary>
    protected void RequireProvider() => this._requiresProvider = true;

    /// <summary>
    /// Declares a port this module answers for its host: calls to
    /// <typeparamref name="TPort"/> are routed to the provider the settings choose.
    /// </summary>
    /// <typeparam name="TPort">The interface to answer.</typeparam>
    protected void DeclarePort<TPort>()
        where TPort : class
    {
        // Only interfaces are accepted, because the router forwards each call on the port to the
        // chosen provider.
        if (!typeof(TPort).IsInterface)
        {
            throw new ArgumentException(
                $"'{typeof(TPort).FullName}' is not an interface, and only an interface can be answered by a router " +
                $"that hands each call to the provider '{this.HostName}:Provider' names.",
                nameof(TPort));
        }

        // Repeated declarations are ignored, and ports keep the order in which they were first
        // declared.
        if (!this._ports.Contains(typeof(TPort)))
        {
            this._ports.Add(typeof(TPort));
        }
    }

    internal void ChooseTheProviderFromSettings()
    {
        // Calling this again changes nothing, so candidates added since the first call are kept.
        if (this._candidates is not null)
        {
            return;
        }

        this._candidates = [];

        // A provider named before this call becomes the first candidate, and later UseProvider
        // calls add more candidates.
        if (this._providerName is not null && this._registerProvider is not null)
        {
            this._candidates.Add(new ProviderCandidate { Name = this._providerName, Register = this._registerProvider });
        }

        this._providerName = null;
        this._registerProvider = null;
    }

    /// <summary>
    /// Composes this module's own services, without its provider.
    /// </summary>
    /// <returns>The module to register.</returns>
    protected abstract IModule CreateModule();

    private IModule BuildModule()
    {
        IModule module = this.CreateModule();

        // An empty candidate list falls through to the code below, where only the default can
        // apply, or RequireProvider throws.
        if (this._candidates is { Count: > 0 } candidates)
        {
            return new ProviderChosenBySettingModule
            {
                Inner = module,
                HostName = this.HostName,
                Candidates = candidates,
                Ports = [.. this._ports],
                Resource = SettingTextResource.Of(this.GetType()),
            };
        }

        // A provider declared with UseProvider wins over the default, and each name is taken
        // together with its own registration.
        var choice = this._providerName ?? this._defaultProviderName;
        var register = this._registerProvider ?? this._registerDefaultProvider;
        if (choice is null || register is null)
        {
            if (!this._requiresProvider)
            {
                return module;
            }

            throw new ModuleProviderException(this.HostName);
        }

        return new ProvidedModule { Inner = module, ProviderName = choice, RegisterProvider = register };
    }
}
