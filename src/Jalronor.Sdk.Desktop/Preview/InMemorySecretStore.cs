/*
 * Keeps secrets in a thread-safe dictionary for the life of the process only, so every value is
 * lost when it exits. Each method finishes at once and returns a completed task.
 */
namespace Jalronor.Sdk.Desktop.Preview
{
    using System.Collections.Concurrent;
    using Jalronor.Sdk.Desktop.Storage;

    /// <summary>The secrets that a process keeps in memory while it runs, with no platform mechanism behind them.</summary>
    public sealed class InMemorySecretStore : ISecretStore
    {
        /// <summary>
        /// Keys compare ordinally, so "Token" and "token" are separate entries.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> _kept = new ConcurrentDictionary<string, string>(StringComparer.Ordinal);

        /// <inheritdoc />
        public Task<string?> ReadAsync(string key, CancellationToken cancellationToken)
        {
            ArgumentNullException.ThrowIfNull(key);

            // A key never written, or already deleted, reads as null.
            return Task.FromResult(this._kept.TryGetValue(key, out string? secret) ? secret : null);
        }

        /// <inheritdoc />
        public Task WriteAsync(string key, string secret, CancellationToken cancellationToken)
        {
            ArgumentNullException.ThrowIfNull(key);
            ArgumentNullException.ThrowIfNull(secret);

            // Writing to an existing key replaces its secret.
            this._kept[key] = secret;

            return Task.CompletedTask;
        }

        /// <inheritdoc />
        public Task DeleteAsync(string key, CancellationToken cancellationToken)
        {
            ArgumentNullException.ThrowIfNull(key);

            // Deleting a missing key does nothing and does not fail.
            this._kept.TryRemove(key, out _);

            return Task.CompletedTask;
        }
    }
}
