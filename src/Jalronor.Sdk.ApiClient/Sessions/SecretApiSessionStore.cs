/*
 * Reads the session from secure storage at most once, on the first read, and answers every later
 * read from memory. Writes and clears change memory first and then the storage. One semaphore lets
 * only one load, write or clear run at a time, while the volatile field lets a read that finds
 * something held skip the semaphore. Storage failures other than cancellation are logged and
 * swallowed, so the in-memory copy stays the answer for the rest of the run.
 */
namespace Jalronor.Sdk.ApiClient.Sessions;

using System.Text.Json;
using Jalronor.Sdk.ApiClient.Serialization;
using Jalronor.Sdk.Desktop.Storage;
using Microsoft.Extensions.Logging;

/// <summary>Keeps the session under one key in the machine's secure storage and holds it in memory as well; when the storage fails, the failure is logged and the session held in memory is used.</summary>
public sealed class SecretApiSessionStore : IApiSessionStore
{
    private readonly ISecretStore _vault;

    private readonly string _key;

    private readonly ILogger<SecretApiSessionStore> _logger;

    private readonly SemaphoreSlim _gate = new(initialCount: 1, maxCount: 1);

    /// <summary>
    /// A null field means storage has not been looked at yet. A Held wrapping null means it is
    /// known that nobody is signed in, which stops any further storage reads.
    /// </summary>
    private volatile Held? _held;

    public SecretApiSessionStore(ISecretStore vault, string key, ILogger<SecretApiSessionStore> logger)
    {
        ArgumentNullException.ThrowIfNull(vault);
        ArgumentException.ThrowIfNullOrWhiteSpace(key);
        ArgumentNullException.ThrowIfNull(logger);

        this._vault = vault;
        this._key = key;
        this._logger = logger;
    }

    public async ValueTask<ApiSession?> ReadAsync(CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();

        // Fast path without the gate: once anything is held, including a held null, the storage is
        // not read again.
        if (this._held is { } held)
        {
            return held.Session;
        }

        await this._gate.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            // Checked again under the gate because another caller may have loaded, written or
            // cleared while this one waited, and that result is used instead of a second storage
            // read.
            if (this._held is { } taken)
            {
                return taken.Session;
            }

            // A storage failure and unreadable content both come back as null. That null is held
            // too, so the storage is not read again in this run.
            var session = this.Session(await this.KeptAsync(cancellationToken).ConfigureAwait(false));
            this._held = new Held(session);
            return session;
        }
        finally
        {
            this._gate.Release();
        }
    }

    public async ValueTask WriteAsync(ApiSession session, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(session);
        cancellationToken.ThrowIfCancellationRequested();

        await this._gate.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            // Memory is set before the storage write, so this run stays signed in with the new
            // session even if the storage write fails or is cancelled.
            this._held = new Held(session);

            try
            {
                await this._vault
                    .WriteAsync(this._key, JsonSerializer.Serialize(session, ApiClientSerialization.Json), cancellationToken)
                    .ConfigureAwait(false);
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                this._logger.LogWarning("The secure storage of the machine refused to keep the session under {Key} ({Failure}), so it is kept in memory and whoever signed in signs in again when the app is opened again.", this._key, ex.GetType().Name);
            }
        }
        finally
        {
            this._gate.Release();
        }
    }

    public async ValueTask ClearAsync(CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();

        await this._gate.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            // Held(null), not a null field, so the next read answers that nobody is signed in
            // without reading the storage back, even when the delete below fails.
            this._held = new Held(null);

            try
            {
                await this._vault.DeleteAsync(this._key, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                this._logger.LogWarning("The secure storage of the machine refused to forget the session under {Key} ({Failure}), so nobody is signed in for the rest of this run, but the session may be read again when the app is opened again.", this._key, ex.GetType().Name);
            }
        }
        finally
        {
            this._gate.Release();
        }
    }

    private async Task<string?> KeptAsync(CancellationToken cancellationToken)
    {
        try
        {
            // Cancellation passes through to the caller; any other storage failure is logged and
            // treated as nothing kept.
            return await this._vault.ReadAsync(this._key, cancellationToken).ConfigureAwait(false);
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            this._logger.LogWarning("The secure storage of the machine refused to read the session under {Key} ({Failure}), so nobody is taken as signed in.", this._key, ex.GetType().Name);
            return null;
        }
    }

    private ApiSession? Session(string? kept)
    {
        if (string.IsNullOrWhiteSpace(kept))
        {
            return null;
        }

        try
        {
            // Content that fails to parse, parses to null, or has an empty access token falls
            // through to the warning below and counts as no session.
            if (JsonSerializer.Deserialize<ApiSession>(kept, ApiClientSerialization.Json) is { AccessToken.Length: > 0 } session)
            {
                return session;
            }
        }
        catch (Exception ex) when (ex is JsonException or NotSupportedException or FormatException)
        {
        }

        this._logger.LogWarning("What the secure storage of the machine keeps under {Key} is not a session, so nobody is taken as signed in.", this._key);
        return null;
    }

    /// <summary>
    /// Wraps the session so the volatile field can tell "looked and found none" apart from "not
    /// looked yet".
    /// </summary>
    private sealed record Held(ApiSession? Session);
}
