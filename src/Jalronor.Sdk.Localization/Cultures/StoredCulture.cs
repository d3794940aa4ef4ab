using System.Globalization;

namespace Jalronor.Sdk.Localization.Cultures;

/// <summary>
/// The culture kept in the <see cref="ICultureStore"/>, applied to the whole process.
/// </summary>
public sealed class StoredCulture
{
    private readonly ICultureStore _store;

    public StoredCulture(ICultureStore store)
    {
        ArgumentNullException.ThrowIfNull(store);
        _store = store;
    }

    /// <summary>
    /// Reads the kept culture and makes it the default of every thread; with none kept, the
    /// machine's own culture stays.
    /// </summary>
    public async ValueTask ApplyAsync(CancellationToken cancellationToken = default)
    {
        var name = await _store.ReadAsync(cancellationToken).ConfigureAwait(false);
        if (string.IsNullOrWhiteSpace(name))
        {
            return;
        }

        var culture = CultureInfo.GetCultureInfo(name);

        // The thread defaults, not this thread's own culture: that one is restored when this
        // method returns, and the screens render on other threads.
        CultureInfo.DefaultThreadCurrentCulture = culture;
        CultureInfo.DefaultThreadCurrentUICulture = culture;
        CultureInfo.CurrentCulture = culture;
        CultureInfo.CurrentUICulture = culture;
    }
}
