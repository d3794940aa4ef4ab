/*
 * Builds the full container, application and infrastructure, for tests that use the real files and
 * secret store. It resolves the dispatcher and any other service from one scope created at
 * construction. Because that scope lives as long as the host, a scoped service a test gets through
 * Get is the same instance the dispatcher's handlers use. Dispose releases the scope before the
 * provider.
 */
using BriroTor.Application.DependencyInjection;
using BriroTor.Infrastructure.DependencyInjection;
using Jalronor.Sdk.Application.Dispatching;
using Jalronor.Sdk.Desktop.DependencyInjection;
using Jalronor.Sdk.Desktop.Storage;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace BriroTor.Tests;

/// <summary>
/// The application over its real files, as AddGarvotecApplication and AddGarvotecInfrastructure
/// register them in a validating container, on the preview machine's temporary data folder.
/// </summary>
internal sealed class InfrastructureHost : IDisposable
{
    private readonly ServiceProvider _services;
    private readonly IServiceScope _scope;

    public InfrastructureHost()
    {
        // The open generic registration gives every ILogger<T> a NullLogger<T>, so logging classes
        // resolve without any logging setup. ValidateOnBuild makes a missing or mismatched
        // registration throw here rather than at first use.
        _services = new ServiceCollection()
            .AddSingleton(typeof(ILogger<>), typeof(NullLogger<>))
            .AddDesktopPreviewMachine("BriroTor.Tests")
            .AddGarvotecApplication()
            .AddGarvotecInfrastructure()
            .BuildServiceProvider(new ServiceProviderOptions { ValidateOnBuild = true, ValidateScopes = true });
        _scope = _services.CreateScope();
        Dispatcher = _scope.ServiceProvider.GetRequiredService<IDispatcher>();
    }

    public IDispatcher Dispatcher { get; }

    /// <summary>
    /// Read from the registered IAppDataFolder each time, so tests build their file paths from the
    /// folder the infrastructure writes to.
    /// </summary>
    public string Folder => Get<IAppDataFolder>().Path;

    public ISecretStore Secrets => Get<ISecretStore>();

    public T Get<T>() where T : notnull => _scope.ServiceProvider.GetRequiredService<T>();

    public void Dispose()
    {
        _scope.Dispose();
        _services.Dispose();
    }
}
