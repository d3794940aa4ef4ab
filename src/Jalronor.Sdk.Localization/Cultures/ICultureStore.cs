namespace Jalronor.Sdk.Localization.Cultures;

/// <summary>
/// Where the host keeps the culture the user chose, so the app starts in it the next time.
/// </summary>
public interface ICultureStore
{
    /// <summary>
    /// The culture name kept, such as "pt-BR"; null when none was chosen and the machine's own applies.
    /// </summary>
    ValueTask<string?> ReadAsync(CancellationToken cancellationToken = default);

    /// <summary>
    /// Keeps the culture name for the next start.
    /// </summary>
    ValueTask WriteAsync(string culture, CancellationToken cancellationToken = default);
}
