using System.Collections.Generic;
using System.Linq;
using Jalronor.Sdk.Composition.DependencyInjection;
using Jalronor.Sdk.Composition.Settings;
using Jalronor.Sdk.Composition.Validation;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace Jalronor.Sdk.Composition.Modules;

/// <summary>A module that admits several providers and chooses the one that works by the Provider setting of its section.</summary>
/// <remarks>
/// When the module has ports, every provider is registered: its implementations of the ports and its hosted services are
/// keyed by its name, each port is answered by a router that reads the setting at every call, and a
/// <see cref="ProviderWorkSwitch"/> moves the hosted work as the setting changes.
/// <para>
/// Without ports the setting is read once, while the services are composed, and only the provider it names is registered.
/// </para>
/// <para>
/// Either way the setting is declared as a choice of the names of the providers, and when it names none of them the first
/// of the providers is the one that runs.
/// </para>
/// </remarks>
internal sealed class ProviderChosenBySettingModule : ModuleDecorator
{
    /// <summary>The setting that names the provider to choose, inside each module's own section.</summary>
    public const string ProviderSetting = "Provider";

    /// <summary>The name of the section of configuration the choice is read from, which is the module itself.</summary>
    public required string HostName { get; init; }

    /// <summary>The providers the module admits, in the order in which it extends them.</summary>
    public required IReadOnlyList<ProviderCandidate> Candidates { get; init; }

    /// <summary>The ports the chosen provider serves together, so that asking for any of them answers the chosen one.</summary>
    /// <remarks>
    /// When it is empty the provider is chosen once, while the services are composed.
    /// </remarks>
    public IReadOnlyList<Type> Ports { get; init; } = [];

    /// <summary>The resource the display name and the description of the setting of the provider are resolved from.</summary>
    public required SettingTextResource Resource { get; init; }

    /// <summary>The name of the provider that runs, or <see langword="null"/> when the setting names none of the providers.</summary>
    /// <remarks>
    /// The first of the providers when none is named. Unknown until the module is configured.
    /// </remarks>
    public string? ProviderName { get; private set; }

    /// <summary>Whether nothing named the provider, so that the one that runs is the first of <see cref="Candidates"/>.</summary>
    /// <remarks>
    /// Unknown until the module is configured.
    /// </remarks>
    public bool FellOnTheFirstCandidate { get; private set; }

    /// <summary>The configuration key of the provider setting.</summary>
    public string Key => $"{HostName}:{ProviderSetting}";

    /// <summary>Whether the provider that runs is chosen while the application runs, and not once when its services are composed.</summary>
    /// <remarks>
    /// When the module has no port the provider is chosen once.
    /// </remarks>
    public bool IsChosenPerCall => Ports.Count > 0;

    /// <summary>
    /// Whether the module ran with the choice open, and nothing names a provider now.
    /// </summary>
    public bool IsStillUnchosenIn(IConfiguration configuration)
    {
        // True only when the module fell on the first candidate and the key is still null or
        // empty; a provider named since then makes it false.
        return FellOnTheFirstCandidate && string.IsNullOrEmpty(configuration[Key]);
    }

    /// <summary>The exception a provider failure is replaced with, reporting that no provider was chosen.</summary>
    /// <remarks>
    /// It wraps the exception it replaces as its inner one, so nothing that was told otherwise is lost.
    /// </remarks>
    public ModuleProviderException MissingChoice(Exception failure)
    {
        var available = new List<string>();
        available.AddRange(Candidates.Select(candidate => candidate.Name));
        return new ModuleProviderException(
            HostName,
            Key,
            available,
            Candidates[0].Name,
            failure);
    }

    /// <summary>
    /// The per-call path runs the inner module before declaring the choice, and the once path does
    /// the same, so the inner registrations always come first.
    /// </summary>
    public override void ConfigureServices(IServiceCollection services, IConfiguration configuration)
    {
        var provider = configuration[Key];
        // A null and an empty value both count as unnamed, so an empty Provider entry behaves as
        // no entry at all.
        FellOnTheFirstCandidate = string.IsNullOrEmpty(provider);

        if (!IsChosenPerCall)
        {
            ChooseOnce(services, configuration, provider);
            return;
        }

        Inner.ConfigureServices(services, configuration);
        DeclareTheChoice(services);
        ComposeEveryCandidate(services, configuration);

        // An unknown name leaves ProviderName null here instead of throwing, because every
        // candidate is registered and the routers report the mistake at call time.
        ProviderName = FellOnTheFirstCandidate
            ? Candidates[0].Name
            : Candidates.FirstOrDefault(candidate => string.Equals(candidate.Name, provider, StringComparison.Ordinal))?.Name;
    }

    /// <summary>Declares the setting of which provider runs.</summary>
    private void DeclareTheChoice(IServiceCollection services)
    {
        services.AddAppSettings(defined =>
        {
            defined.Define(
                new SettingDefinition
                {
                    Key = Key,
                    Kind = AppSettingKind.Plain,
                    Required = true,
                    DisplayName = SettingText.DisplayNameOf(Key),
                    Description = SettingText.DescriptionOf(Key),
                    Resource = Resource,
                    Format = SettingFormat.Choice,
                    AllowedValues = new List<string>(Candidates.Select(candidate => candidate.Name)),
                    DevelopmentValue = Candidates[0].Name
                });
        });
    }

    /// <summary>
    /// Registers what every candidate would register alone and designates the chosen one of its implementations.
    /// </summary>
    /// <remarks>
    /// The registrations a candidate adds are found by comparing the services before and after it registers: its hosted
    /// services and its implementations of the ports are keyed by its name, and the setting definitions it declared are
    /// attributed to it.
    /// </remarks>
    private void ComposeEveryCandidate(IServiceCollection services, IConfiguration configuration)
    {
        // Bound under the module's name, so ProviderSelection reads it with Get(HostName) and
        // OnChange passes that same name.
        services.AddOptions<ProviderChoiceOptions>(HostName).Bind(configuration.GetSection(HostName));

        var implementations = new Dictionary<Type, ServiceLifetime>();
        var registersHostedServices = false;
        foreach (var candidate in Candidates)
        {
            // Reference equality, because descriptors that are equal in value must still count as
            // separate registrations when telling what this candidate added.
            var registered = new HashSet<ServiceDescriptor>(services, ReferenceEqualityComparer.Instance);
            var declaredKeys = DeclaredKeysIn(services);

            Register(candidate, services, configuration);

            // What the candidate declared while registering is attributed to it.
            DefinitionsIn(services)?.BelongTo(
                DefinitionsIn(services)!.All.Select(definition => definition.Key).Except(declaredKeys, StringComparer.Ordinal),
                new ProviderCandidacy { ChoiceKey = Key, Provider = candidate.Name, IsFirst = ReferenceEquals(candidate, Candidates[0]) });

            // Services is read by index and replaced in place, so the order of registrations is
            // kept and the loop never adds entries while it walks them.
            for (var i = 0; i < services.Count; i++)
            {
                var descriptor = services[i];
                // Keyed descriptors are skipped, so what a candidate registered under its own key
                // stays as it is and is never keyed a second time.
                if (registered.Contains(descriptor) || descriptor.IsKeyedService)
                {
                    continue;
                }

                if (descriptor.ServiceType == typeof(Microsoft.Extensions.Hosting.IHostedService))
                {
                    // Only singleton hosted services are accepted; Stoppable throws for any other
                    // lifetime before the descriptor is keyed.
                    services[i] = Keyed(Stoppable(descriptor, candidate), candidate.Name);
                    registersHostedServices = true;
                }
                else if (Ports.Contains(descriptor.ServiceType))
                {
                    services[i] = Keyed(descriptor, candidate.Name);
                    // Lifetimes are combined across candidates, for example Singleton and Scoped
                    // give Scoped, so the router never outlives an implementation it resolves.
                    implementations[descriptor.ServiceType] = implementations.TryGetValue(descriptor.ServiceType, out var recorded)
                        ? Shorter(recorded, descriptor.Lifetime)
                        : descriptor.Lifetime;
                }
            }
        }

        // One router per port, with the shortest lifetime of its implementations.
        foreach (var (port, lifetime) in implementations)
        {
            // The router is added after the loop, so it is never mistaken for a candidate's
            // registration and keyed.
            services.Add(ServiceDescriptor.Describe(
                port,
                provider => ProviderRouter.For(port, provider, SelectionIn(provider)),
                lifetime));
        }

        // The work is switched only when a candidate registered hosted services.
        if (registersHostedServices)
        {
            // One switch per module starts and stops the keyed hosted services, which no longer
            // start on their own once they are keyed.
            services.AddSingleton<Microsoft.Extensions.Hosting.IHostedService>(provider => new ProviderWorkSwitch(
                provider,
                SelectionIn(provider),
                provider.GetService<Microsoft.Extensions.Logging.ILoggerFactory>()?
                    .CreateLogger<ProviderWorkSwitch>() ?? Microsoft.Extensions.Logging.Abstractions.NullLogger<ProviderWorkSwitch>.Instance));
        }
    }

    /// <summary>The setting definitions registered as an instance in the services, when there are any.</summary>
    private static SettingDefinitions? DefinitionsIn(IServiceCollection services)
    {
        return services
            .FirstOrDefault(descriptor => descriptor.ServiceType == typeof(SettingDefinitions))
            ?.ImplementationInstance as SettingDefinitions;
    }

    /// <summary>The keys of the setting definitions declared so far.</summary>
    private static HashSet<string> DeclaredKeysIn(IServiceCollection services)
    {
        var definitions = DefinitionsIn(services);
        return definitions is null
            ? new HashSet<string>(StringComparer.Ordinal)
            : definitions.All.Select(definition => definition.Key).ToHashSet(StringComparer.Ordinal);
    }

    /// <summary>Registers a candidate, reporting a failure of the first one as a missing choice when nothing named a provider.</summary>
    private void Register(ProviderCandidate candidate, IServiceCollection services, IConfiguration configuration)
    {
        try
        {
            candidate.Register(services, configuration);
        }
        // A cancellation falls straight through.
        catch (Exception exception) when (FellOnTheFirstCandidate && ReferenceEquals(candidate, Candidates[0]) && exception is not OperationCanceledException)
        {
            throw MissingChoice(exception);
        }
    }

    /// <summary>How the router reads what the application answered, and the candidates it answers among.</summary>
    /// <remarks>
    /// It hands the routers an <see cref="IOptionsMonitor{ProviderChoiceOptions}"/>, so that a change of the setting
    /// reaches them as it is made.
    /// </remarks>
    private ProviderSelection SelectionIn(IServiceProvider provider)
    {
        return new ProviderSelection
        {
            HostName = HostName,
            Key = Key,
            Candidates = new List<string>(Candidates.Select(candidate => candidate.Name)),
            Choice = provider.GetRequiredService<IOptionsMonitor<ProviderChoiceOptions>>()
        };
    }

    /// <summary>
    /// Refuses a hosted service a candidate registers other than as a singleton, because only a singleton can be started
    /// and stopped as the setting changes.
    /// </summary>
    private Microsoft.Extensions.DependencyInjection.ServiceDescriptor Stoppable(Microsoft.Extensions.DependencyInjection.ServiceDescriptor hosted, ProviderCandidate candidate)
    {
        if (hosted.Lifetime != ServiceLifetime.Singleton)
        {
            throw new ModuleProviderException(
                HostName,
                $"The provider '{candidate.Name}' of module '{HostName}' registers a hosted service as {hosted.Lifetime}, "
                    + $"and the provider of this module is chosen by '{Key}' at each use: its work is "
                    + "started and stopped as that setting changes, which only a hosted service registered as a singleton allows. "
                    + $"Register it as a singleton, or choose the provider of '{HostName}' in code.");
        }

        return hosted;
    }

    /// <summary>The same registration, keyed by its provider so that the selection can tell its own apart of the rest.</summary>
    private static Microsoft.Extensions.DependencyInjection.ServiceDescriptor Keyed(Microsoft.Extensions.DependencyInjection.ServiceDescriptor descriptor, string candidate)
    {
        if (descriptor.ImplementationInstance is not null)
        {
            // Instance, factory and type registrations each need their own keyed constructor; the
            // factory is wrapped to ignore the key argument.
            return new Microsoft.Extensions.DependencyInjection.ServiceDescriptor(descriptor.ServiceType, candidate, descriptor.ImplementationInstance);
        }

        if (descriptor.ImplementationFactory is { } factory)
        {
            return new Microsoft.Extensions.DependencyInjection.ServiceDescriptor(
                descriptor.ServiceType,
                candidate,
                (provider, _) => factory(provider),
                descriptor.Lifetime);
        }

        // The only remaining form is a type registration, so ImplementationType is set here.
        return new Microsoft.Extensions.DependencyInjection.ServiceDescriptor(descriptor.ServiceType, candidate, descriptor.ImplementationType!, descriptor.Lifetime);
    }

    /// <summary>The shorter-lived of two lifetimes.</summary>
    private static Microsoft.Extensions.DependencyInjection.ServiceLifetime Shorter(Microsoft.Extensions.DependencyInjection.ServiceLifetime first, Microsoft.Extensions.DependencyInjection.ServiceLifetime second)
    {
        // The enum runs Singleton 0, Scoped 1, Transient 2, so the larger value is the shorter
        // life.
        return (Microsoft.Extensions.DependencyInjection.ServiceLifetime)Math.Max((int)first, (int)second);
    }

    /// <summary>Declares the setting and registers only the provider it names.</summary>
    private void ChooseOnce(IServiceCollection services, IConfiguration configuration, string? provider)
    {
        // Choosing before the inner module registers means an unknown name throws before anything
        // of this module is added.
        var chosen = Choose(provider);
        Inner.ConfigureServices(services, configuration);

        DeclareTheChoice(services);

        try
        {
            chosen.Register(services, configuration);
        }
        // A cancellation falls straight through.
        catch (Exception exception) when (FellOnTheFirstCandidate && exception is not OperationCanceledException)
        {
            throw MissingChoice(exception);
        }

        ProviderName = chosen.Name;
    }

    /// <summary>The provider the setting names, or the first of the providers when the setting names none.</summary>
    private ProviderCandidate Choose(string? provider)
    {
        if (string.IsNullOrEmpty(provider))
        {
            return Candidates[0];
        }

        var chosen = Candidates.FirstOrDefault(candidate => string.Equals(candidate.Name, provider, StringComparison.Ordinal));
        if (chosen is null)
        {
            var available = new List<string>();
            available.AddRange(Candidates.Select(candidate => candidate.Name));
            // This overload carries the mistaken name, unlike MissingChoice, which carries the
            // first candidate as the fallback.
            throw new ModuleProviderException(HostName, Key, provider, available);
        }

        return chosen;
    }
}
