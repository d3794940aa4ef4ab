/*
 * Drives a composition builder over a fresh service collection and in-memory configuration.
 * Recorded modules append their name to a shared list when configured, so the list shows the
 * composition order. QuotesComposition hosts a module named Quotes that depends on Store, can
 * declare IQuoteSource as a port, and offers named providers chosen from the Quotes:Provider
 * setting. Compose orders modules after their dependencies and reports each module's name,
 * provider and host. It refuses a second call, a dependency cycle and an unknown provider name.
 */
using Jalronor.Sdk.Composition.DependencyInjection;
using Jalronor.Sdk.Composition.Modules;
using Jalronor.Sdk.Composition.Validation;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Jalronor.Sdk.Tests;

public sealed class ModuleCompositionTests
{
    [Fact]
    public void Modules_are_composed_after_what_they_depend_on_and_reported()
    {
        var ran = new List<string>();
        var builder = Builder(out _, []);

        ModuleComposition.Declare<QuotesComposition>(builder, quotes =>
        {
            quotes.Ran = ran;
            quotes.UseProvider("Memory", (services, _) => services.AddSingleton<IQuoteSource>(new Quotes("memory")));
            quotes.AddModule(new Recorded("Audit", ran));
        });
        builder.AddModule(new Recorded("Store", ran));

        var report = builder.Compose();

        // Store has no dependencies, Quotes depends on Store, and Audit is added inside Quotes.
        // That gives Store, Quotes, Audit, even though Quotes was declared first.
        Assert.Equal(["Store", "Quotes", "Audit"], ran);
        Assert.Equal(["Store", "Quotes", "Audit"], report.Modules.Select(module => module.Name));
        Assert.Equal("Memory", report.Modules[1].Provider);
        Assert.Equal("Quotes", report.Modules[2].Host);
        // Composing the same builder a second time throws.
        Assert.Throws<InvalidOperationException>(() => builder.Compose());
    }

    [Fact]
    public void Modules_that_depend_on_each_other_are_refused()
    {
        var builder = Builder(out _, []);
        // A depends on B and B depends on A, so no order satisfies both.
        builder.AddModule(new Recorded("A", [], "B")).AddModule(new Recorded("B", [], "A"));

        Assert.Throws<InvalidOperationException>(() => builder.Compose());
    }

    [Fact]
    public void The_setting_chooses_the_provider_a_port_answers_at_each_call()
    {
        var builder = Builder(out var configuration, new() { ["Quotes:Provider"] = "Disk" });
        ModuleComposition.Declare<QuotesComposition>(builder, quotes =>
        {
            quotes.ChooseTheProviderFromSettings();
            quotes.AnswerQuotes();
            quotes.UseProvider("Memory", (services, _) => services.AddSingleton<IQuoteSource>(new Quotes("memory")));
            quotes.UseProvider("Disk", (services, _) => services.AddSingleton<IQuoteSource>(new Quotes("disk")));
        });
        builder.AddModule(new Recorded("Store", []));

        var report = builder.Compose();
        // With the port declared, a single IQuoteSource is resolved, and its Name follows the
        // setting on every read.
        var quotes = builder.Services.BuildServiceProvider().GetRequiredService<IQuoteSource>();

        Assert.Equal("Disk", report.Modules[1].Provider);
        Assert.Equal("disk", quotes.Name);
        // After Reload, the same instance answers from the memory provider. A name with no
        // provider throws ModuleProviderException on access, not at composition.
        configuration["Quotes:Provider"] = "Memory";
        configuration.Reload();
        Assert.Equal("memory", quotes.Name);
        configuration["Quotes:Provider"] = "Paper";
        configuration.Reload();
        Assert.Throws<ModuleProviderException>(() => quotes.Name);
    }

    [Fact]
    public void Without_a_port_only_the_named_provider_is_registered_and_an_unknown_name_is_refused()
    {
        var builder = Builder(out _, new() { ["Quotes:Provider"] = "Disk" });
        ModuleComposition.Declare<QuotesComposition>(builder, quotes =>
        {
            quotes.ChooseTheProviderFromSettings();
            quotes.UseProvider("Memory", (services, _) => services.AddSingleton<IQuoteSource>(new Quotes("memory")));
            quotes.UseProvider("Disk", (services, _) => services.AddSingleton<IQuoteSource>(new Quotes("disk")));
        });
        builder.AddModule(new Recorded("Store", []));
        builder.Compose();

        // Without the port, only the Disk registration runs, so exactly one source resolves.
        Assert.Equal(["disk"], builder.Services.BuildServiceProvider().GetServices<IQuoteSource>().Select(quotes => quotes.Name));

        var refused = Builder(out _, new() { ["Quotes:Provider"] = "Paper" });
        ModuleComposition.Declare<QuotesComposition>(refused, quotes =>
        {
            quotes.ChooseTheProviderFromSettings();
            quotes.UseProvider("Memory", (services, _) => { });
        });
        refused.AddModule(new Recorded("Store", []));
        // Here the unknown name is refused during Compose, since there is no port to defer the
        // choice to.
        Assert.Throws<ModuleProviderException>(() => refused.Compose());
    }

    private static IJalronorCompositionBuilder Builder(out IConfigurationRoot configuration, Dictionary<string, string?> settings)
    {
        configuration = new ConfigurationBuilder().AddInMemoryCollection(settings).Build();
        return new JalronorCompositionBuilder { Services = new ServiceCollection(), Configuration = configuration };
    }

    public interface IQuoteSource
    {
        string Name { get; }
    }

    private sealed record Quotes(string Name) : IQuoteSource;

    /// <summary>
    /// Records its name when ConfigureServices runs; dependsOn lists the names it must come after.
    /// </summary>
    private sealed class Recorded(string name, List<string> ran, params string[] dependsOn) : IModule
    {
        public string Name => name;

        public IReadOnlyCollection<string> DependsOn => dependsOn;

        public void ConfigureServices(IServiceCollection services, IConfiguration configuration) => ran.Add(name);
    }

    private sealed class QuotesComposition : ModuleComposition
    {
        public List<string> Ran { get; set; } = [];

        public override string HostName => "Quotes";

        public void AnswerQuotes() => DeclarePort<IQuoteSource>();

        /// <summary>
        /// The hosted module shares the Ran list and depends on Store, which is why Store runs
        /// first.
        /// </summary>
        protected override IModule CreateModule() => new Recorded(HostName, Ran, "Store");
    }
}
