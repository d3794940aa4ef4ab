using System.Collections.Generic;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using Jalronor.Sdk.Composition.Validation;

namespace Jalronor.Sdk.Composition.Modules;

/// <summary>
/// Moves the work of a module to run where the application says it now does.
/// </summary>
/// <remarks>
/// The hosted services of every provider are registered under the key of its name. This one starts those of the chosen
/// provider and, whenever the setting changes, stops them in reverse order and starts those of the newly chosen one.
/// </remarks>
internal sealed class ProviderWorkSwitch : IHostedService, IDisposable
{
    private readonly IServiceProvider _services;
    private readonly ProviderSelection _selection;
    private readonly ILogger _logger;

    /// <summary>The listening to what the application chose, taken back when the work stops.</summary>
    private IDisposable? _listening;
    private readonly SemaphoreSlim _gate = new(1, 1);
    private readonly CancellationTokenSource _stopping = new();

    /// <summary>The work that runs, which the gate keeps to one move at a time.</summary>
    private IReadOnlyList<IHostedService> _work = Array.Empty<IHostedService>();

    /// <remarks>
    /// The name of the provider whose work is running, <see langword="null"/> when there is none.
    /// Written under the gate and read without it.
    /// </remarks>
    private string? _working;

    public ProviderWorkSwitch(IServiceProvider services, ProviderSelection selection, ILogger logger)
    {
        _services = services;
        _selection = selection;
        _logger = logger;
    }

    /// <summary>
    /// The name of the provider whose work runs right this moment, or <see langword="null"/> when none.
    /// </summary>
    public string? Working => Volatile.Read(ref _working);

    /// <summary>Starts the work of the provider the application chose, and follows every change of the choice.</summary>
    /// <remarks>
    /// When the setting names none of the candidates no work runs.
    /// </remarks>
    public async Task StartAsync(CancellationToken cancellationToken)
    {
        // A change is followed without waiting for it; the choice is read when the move is made.
        _listening = _selection.Choice.OnChange((choice, name) =>
        {
            if (string.Equals(name, _selection.HostName, StringComparison.Ordinal))
            {
                // Fire and forget: the handler never waits for the move, and FollowTheChoiceAsync
                // catches everything itself.
                _ = FollowTheChoiceAsync();
            }
        });

        // The gate is taken after subscribing, so a change arriving during startup waits and then
        // moves to whatever is current at that point.
        await _gate.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            await MoveToAsync(Chosen(), cancellationToken).ConfigureAwait(false);
        }
        finally
        {
            _gate.Release();
        }
    }

    /// <summary>Stops the work of what is running, in the reverse of the order it was started in.</summary>
    public async Task StopAsync(CancellationToken cancellationToken)
    {
        _listening?.Dispose();
        _listening = null;

        // So that no change in flight starts work again after this one is done.
        await _stopping.CancelAsync().ConfigureAwait(false);

        // Cancelling first lets a pending FollowTheChoiceAsync give up the wait, so stopping takes
        // the gate without starting new work.
        await _gate.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            await MoveToAsync(null, cancellationToken).ConfigureAwait(false);
        }
        finally
        {
            _gate.Release();
        }
    }

    public void Dispose()
    {
        _listening?.Dispose();
        _stopping.Dispose();
        _gate.Dispose();
    }

    private async Task FollowTheChoiceAsync()
    {
        try
        {
            await _gate.WaitAsync(_stopping.Token).ConfigureAwait(false);
        }
        catch (OperationCanceledException)
        {
            // The work stopped before this change could take hold.
            return;
        }

        // Nothing escapes, because nothing awaits this.
        try
        {
            await MoveToAsync(Chosen(), _stopping.Token).ConfigureAwait(false);
        }
        catch (OperationCanceledException) when (_stopping.IsCancellationRequested)
        {
            // The work stopped while the move was still under way.
        }
        catch (Exception exception)
        {
            _logger.LogError(exception, "The work of module {Module} could not be moved to the provider {Key} names.", _selection.HostName, _selection.Key);
        }
        finally
        {
            _gate.Release();
        }
    }

    /// <summary>The provider whose work must run, or <see langword="null"/> when the setting names none of the candidates.</summary>
    private string? Chosen()
    {
        try
        {
            return _selection.Current();
        }
        catch (ModuleProviderException exception)
        {
            // A wrong name stops all work instead of failing the host.
            _logger.LogWarning(exception, "No provider of module {Module} works while {Key} names none of the ones it admits.", _selection.HostName, _selection.Key);
            return null;
        }
    }

    /// <summary>Runs the work of one provider exactly, stopping what runs under another first.</summary>
    /// <remarks>
    /// Of <see langword="null"/>, the running work is stopped and nothing runs in its place.
    /// </remarks>
    private async Task MoveToAsync(string? candidate, CancellationToken cancellationToken)
    {
        // Moving to the provider already working does nothing, so repeated change notifications
        // never restart work that runs.
        if (string.Equals(candidate, _working, StringComparison.Ordinal))
        {
            return;
        }

        foreach (var work in _work.Reverse())
        {
            await work.StopAsync(cancellationToken).ConfigureAwait(false);
        }

        _work = Array.Empty<IHostedService>();
        // Cleared before starting, so Working never reports a provider whose work has been
        // stopped.
        Volatile.Write(ref _working, null);

        if (candidate is null)
        {
            return;
        }

        var started = new List<IHostedService>();
        // The list is published before the starts, so a failed start still leaves the services
        // already started to be stopped by the next move.
        _work = started;
        Volatile.Write(ref _working, candidate);

        // The work of a candidate is its hosted services keyed by its name.
        foreach (var work in _services.GetKeyedServices<IHostedService>(candidate))
        {
            await work.StartAsync(cancellationToken).ConfigureAwait(false);
            // A service is added only after its StartAsync completes, so a service that failed to
            // start is never stopped.
            started.Add(work);
        }
    }
}
