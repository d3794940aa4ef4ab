using BriroTor.Domain.Settings;

namespace BriroTor.Application.Settings;

/// <summary>Where the application's own preferences are kept, beside the connections they concern.</summary>
public interface IAppSettingsRepository
{
    /// <summary>
    /// One settings object for the whole application, not one per connection.
    /// </summary>
    Task<AppSettings> GetAsync(CancellationToken cancellationToken);
    Task SaveAsync(AppSettings settings, CancellationToken cancellationToken);
}
