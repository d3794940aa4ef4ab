namespace Jalronor.Sdk.Composition.Providers;

using System.Threading;

/// <summary>
/// Keeps one active client, for the provider last named, and closes a replaced client once nobody reads it.
/// </summary>
/// <typeparam name="TClient">The provider client.</typeparam>
public sealed class ProviderClients<TClient> : IDisposable
    where TClient : class
{
    /// <summary>
    /// Every change to the entries' counters and flags happens under this lock, while clients are
    /// built and disposed outside it.
    /// </summary>
    private readonly Lock _gate = new();
    /// <summary>
    /// Holds the active entry plus retired entries whose leases are still out; an entry is removed
    /// when it is closed.
    /// </summary>
    private readonly List<Entry> _open = [];
    private Entry? _inEffect;
    private bool _disposed;

    /// <summary>Gets the number of provider clients that have not been closed.</summary>
    public int Count
    {
        get
        {
            using (_gate.EnterScope())
            {
                return _open.Count;
            }
        }
    }

    /// <summary>
    /// Returns the active client, changing provider first when the name changes.
    /// </summary>
    /// <param name="provider">The provider name.</param>
    /// <param name="build">Builds the client when a provider with no client is needed.</param>
    /// <returns>A kept ticket.</returns>
    public ProviderClientLease<TClient> Borrow(string provider, Func<TClient> build)
    {
        ArgumentNullException.ThrowIfNull(provider);
        ArgumentNullException.ThrowIfNull(build);

        Entry entry;
        Entry? retired = null;
        using (_gate.EnterScope())
        {
            ObjectDisposedException.ThrowIf(_disposed, this);
            Entry? current = _inEffect;
            retired = current is not null && !string.Equals(current.Key, provider, StringComparison.Ordinal) ? current : null;
            // A new entry is made on the first borrow, after a name change, or after a failed
            // build has cleared the active entry.
            if (retired is not null || _inEffect is null)
            {
                // The Lazy puts off building until the first read outside the lock, and it runs
                // build at most once per entry.
                entry = new Entry
                {
                    Key = provider,
                    Client = new Lazy<TClient>(build, LazyThreadSafetyMode.ExecutionAndPublication),
                };
                _inEffect = entry;
                _open.Add(entry);
            }
            else
            {
                entry = _inEffect;
            }

            if (retired is not null)
            {
                retired.Left = true;
            }

            // The reader is counted inside the lock, so a concurrent Return or name change cannot
            // close this entry before its lease exists.
            entry.Readers++;
        }

        // Example: two leases on "a", then Borrow("b"). "a" is retired with two readers and closes
        // only when both leases return, so Count stays 2 until then.
        if (retired is not null)
        {
            // The retired client leaves once the last ticket on it is returned.
            CloseWhenNobodyReads(retired);
        }

        return new ProviderClientLease<TClient>(this, entry);
    }

    /// <summary>
    /// Closes every client and refuses new borrows.
    /// </summary>
    public void Dispose()
    {
        List<Entry> closes;
        using (_gate.EnterScope())
        {
            _disposed = true;
            closes = [.. _open];
            _inEffect = null;
        }

        // Clients are disposed here even while leases on them are still out.
        foreach (Entry entry in closes)
        {
            entry.Left = true;
            Close(entry);
        }
    }

    internal TClient ClientOf(Entry entry)
    {
        try
        {
            return entry.Client.Value;
        }
        catch
        {
            // ExecutionAndPublication caches the exception, so every later read of this entry
            // would fail. Retiring it lets it close once its last lease returns.
            using (_gate.EnterScope())
            {
                // A client that cannot be built is never offered again.
                if (ReferenceEquals(_inEffect, entry))
                {
                    _inEffect = null;
                }

                entry.Left = true;
            }

            throw;
        }
    }

    internal void Return(Entry entry)
    {
        using (_gate.EnterScope())
        {
            entry.Readers--;
        }

        CloseWhenNobodyReads(entry);
    }

    private void CloseWhenNobodyReads(Entry entry)
    {
        using (_gate.EnterScope())
        {
            // Only a retired entry with no leases left that is not already closing gets past this
            // check.
            if (!entry.Left || entry.Readers > 0 || entry.Closed)
            {
                return;
            }

            entry.Closed = true;
        }

        Close(entry);
    }

    private void Close(Entry entry)
    {
        using (_gate.EnterScope())
        {
            entry.Closed = true;
            _ = _open.Remove(entry);
        }

        // IsValueCreated is false for a client that was never read or whose build threw, so
        // nothing is built just to be disposed.
        if (entry.Client.IsValueCreated && entry.Client.Value is IDisposable disposable)
        {
            disposable.Dispose();
        }
    }

    internal sealed class Entry
    {
        public required string Key { get; init; }

        public required Lazy<TClient> Client { get; init; }

        public int Readers { get; set; }

        public bool Left { get; set; }

        public bool Closed { get; set; }
    }
}
