/*
 * Adapts MAUI secure storage to the SDK's secret store. Each method checks cancellation once and
 * then delegates, because the storage calls take no token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Jalronor.Sdk.Desktop.Storage;
using Microsoft.Maui.Storage;

namespace Jalronor.Sdk.Desktop.Maui.Storage;

public sealed class MauiSecretStore : ISecretStore
{
    private readonly ISecureStorage _storage;

    public MauiSecretStore(ISecureStorage storage)
    {
        ArgumentNullException.ThrowIfNull(storage);
        _storage = storage;
    }

    public Task<string?> ReadAsync(string key, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        // Cancellation is checked only before the call, so a read that has already started runs to
        // completion.
        return _storage.GetAsync(key);
    }

    public Task WriteAsync(string key, string secret, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        return _storage.SetAsync(key, secret);
    }

    public Task DeleteAsync(string key, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        // Remove is synchronous and its result is discarded, so deleting a key that is absent is
        // not reported as an error.
        _storage.Remove(key);
        return Task.CompletedTask;
    }
}
