namespace Jalronor.Sdk.Composition.Providers;

/// <summary>
/// Get the client of one operation and give it back when its work is done.
/// </summary>
/// <typeparam name="TClient">The client type.</typeparam>
/// <remarks>
/// <para>
/// A client shared out of a pool is used until it is given back. An operation that needs a client holds one of these,
/// and gives the client back by disposing it; used with a using statement over the whole of the work, the client is not
/// shared out again until the work has ended.
/// </para>
/// <para>
/// Disposing more than once gives the client back once.
/// </para>
/// </remarks>
public sealed class ProviderClientLease<TClient> : IDisposable where TClient : class
{
    private readonly ProviderClients<TClient> _clients;
    private readonly ProviderClients<TClient>.Entry _entry;
    /// <summary>
    /// This is never reset, so once the client has been given back it is never given back again.
    /// </summary>
    private bool _returned;

    internal ProviderClientLease(ProviderClients<TClient> clients, ProviderClients<TClient>.Entry entry)
    {
        // The constructor is internal, so only the pool hands out a lease.
        _clients = clients;
        _entry = entry;
    }

    /// <summary>
    /// The client.
    /// </summary>
    public TClient Client => _clients.ClientOf(_entry);

    /// <inheritdoc />
    public void Dispose()
    {
        if (_returned)
        {
            return;
        }

        // The flag is set before Return, so any later Dispose returns at once.
        _returned = true;
        _clients.Return(_entry);
    }
}
