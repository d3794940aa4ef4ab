/*
 * Builds the application's service container and resolves one dispatcher from a scope, so tests
 * drive commands and queries along the same path the app uses. The connection, exchange and layout
 * ports are bound to the in-memory instances exposed as properties. A test can therefore seed
 * data, such as SharedFile.Held, and inspect stored state directly while the dispatcher works on
 * the same objects. The secret store is registered by type, so the container creates it and it
 * cannot be reached from here.
 */
using BriroTor.Application.Connections;
using BriroTor.Application.DependencyInjection;
using BriroTor.Application.Layout;
using BriroTor.Domain.Connections;
using BriroTor.Domain.Layout;
using Jalronor.Sdk.Application.Dispatching;
using Jalronor.Sdk.Desktop.Preview;
using Jalronor.Sdk.Desktop.Storage;
using Microsoft.Extensions.DependencyInjection;

namespace BriroTor.Tests;

/// <summary>
/// The application layer as AddGarvotecApplication wires it, over in-memory stores for the ports whose
/// files are not written yet.
/// </summary>
internal sealed class AppHost
{
    /// <summary>
    /// The property initializers run before this body, so Connections, Exchange and Layouts are
    /// already set when they are registered. GetRequiredService returns the last registration of a
    /// service type, so these bindings win over any the application layer added for the same types.
    /// validateScopes makes resolving a scoped service from the root provider throw, hence the
    /// scope.
    /// </summary>
    public AppHost()
    {
        Dispatcher = new ServiceCollection()
            .AddGarvotecApplication()
            .AddSingleton<IConnectionRepository>(Connections)
            .AddSingleton<IConnectionExchange>(Exchange)
            .AddSingleton<IWindowLayoutRepository>(Layouts)
            .AddSingleton<ISecretStore, InMemorySecretStore>()
            .BuildServiceProvider(validateScopes: true)
            .CreateScope().ServiceProvider.GetRequiredService<IDispatcher>();
    }

    public IDispatcher Dispatcher { get; }

    public InMemoryConnections Connections { get; } = new();

    public SharedFile Exchange { get; } = new();

    public InMemoryLayouts Layouts { get; } = new();
}

/// <summary>Connections kept in a list, in the order they were added.</summary>
internal sealed class InMemoryConnections : IConnectionRepository
{
    private readonly List<ClusterConnection> _saved = [];

    /// <summary>
    /// Each call hands out a new collection built from the list, so a listing taken earlier does
    /// not change with later adds or removals.
    /// </summary>
    public Task<StoredConnections> ListAsync(CancellationToken cancellationToken) =>
        Task.FromResult(new StoredConnections { Connections = [.. _saved] });

    /// <summary>
    /// Gives null for an id that was never saved, and throws if two saved connections share one.
    /// </summary>
    public Task<ClusterConnection?> GetAsync(ConnectionId id, CancellationToken cancellationToken) =>
        Task.FromResult(_saved.SingleOrDefault(saved => saved.Id == id));

    public Task AddAsync(ClusterConnection connection, CancellationToken cancellationToken)
    {
        _saved.Add(connection);
        return Task.CompletedTask;
    }

    public Task ReplaceAsync(ClusterConnection connection, CancellationToken cancellationToken)
    {
        // FindIndex gives -1 for an id that is not saved, and the indexer then throws
        // ArgumentOutOfRangeException, so replacing a missing connection fails instead of adding
        // it.
        _saved[_saved.FindIndex(saved => saved.Id == connection.Id)] = connection;
        return Task.CompletedTask;
    }

    public Task RemoveAsync(ConnectionId id, CancellationToken cancellationToken)
    {
        // Removing an id that is not saved changes nothing.
        _saved.RemoveAll(saved => saved.Id == id);
        return Task.CompletedTask;
    }
}

/// <summary>A shared connections file that holds whatever the test put in it.</summary>
internal sealed class SharedFile : IConnectionExchange
{
    /// <summary>
    /// Tests fill this list before a read; every ReadAsync returns a snapshot of it, whatever path
    /// is asked for.
    /// </summary>
    public List<ExchangedConnection> Held { get; } = [];

    /// <summary>
    /// The stream and the connections are ignored, so an export through this port leaves nothing to
    /// read back.
    /// </summary>
    public Task WriteAsync(Stream stream, IReadOnlyList<ClusterConnection> connections, CancellationToken cancellationToken) =>
        Task.CompletedTask;

    public Task<IReadOnlyList<ExchangedConnection>> ReadAsync(string path, CancellationToken cancellationToken) =>
        Task.FromResult<IReadOnlyList<ExchangedConnection>>([.. Held]);
}

/// <summary>The window layouts kept in memory as the domain's <see cref="WindowLayouts"/>.</summary>
internal sealed class InMemoryLayouts : IWindowLayoutRepository
{
    /// <summary>
    /// Each change replaces this field with what the domain method returns, so every new host
    /// starts from WindowLayouts.None.
    /// </summary>
    private WindowLayouts _layouts = WindowLayouts.None;

    public Task<WindowLayout> GetAsync(ConnectionId id, CancellationToken cancellationToken) => Task.FromResult(_layouts.For(id));

    public Task SaveAsync(ConnectionId id, WindowLayout layout, CancellationToken cancellationToken)
    {
        _layouts = _layouts.Saved(id, layout);
        return Task.CompletedTask;
    }

    public Task RemoveAsync(ConnectionId id, CancellationToken cancellationToken)
    {
        _layouts = _layouts.Without(id);
        return Task.CompletedTask;
    }

    public Task<DialogSize?> GetDialogSizeAsync(string key, CancellationToken cancellationToken) =>
        Task.FromResult(_layouts.DialogSizeOf(key));

    public Task SaveDialogSizeAsync(string key, DialogSize size, CancellationToken cancellationToken)
    {
        _layouts = _layouts.WithDialogSize(key, size);
        return Task.CompletedTask;
    }
}
