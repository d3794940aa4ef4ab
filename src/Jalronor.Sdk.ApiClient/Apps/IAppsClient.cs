namespace Jalronor.Sdk.ApiClient.Apps;

using Jalronor.Sdk.AppCatalog.Contracts;
using Jalronor.Sdk.ApiClient.Results;

/// <summary>An appcatalog operation's outcome, failure a resilience wrapped.</summary>
public interface IAppsClient
{
    /// <summary>Every registered app, both states, in registration order.</summary>
    /// <param name="app">The app the process acts for, or none when unset.</param>
    /// <param name="cancellationToken">Cancels the attempt before an answer.</param>
    /// <returns>The registry listing.</returns>
    Task<ApiResult<RegisteredAppsResponse>> AppsAsync(string? app, CancellationToken cancellationToken);

    /// <summary>Registers an app and records its connection — a re-registration is an edit, the record (slug, first registration) intact.</summary>
    /// <param name="request">The app's connection shape and name.</param>
    /// <param name="app">The app the process acts for, or none when unset.</param>
    /// <param name="cancellationToken">Cancels the attempt before an answer.</param>
    /// <returns>The record — new or edited.</returns>
    /// <remarks>No overload omits the request: a registration needs a connection shape, unlike an identifier.</remarks>
    Task<ApiResult<RegisteredAppResponse>> RegisterAsync(RegisterAppRequest request, string? app, CancellationToken cancellationToken);

    /// <summary>Changes a registered app's recorded connection shape, the rest of the record intact.</summary>
    /// <param name="slug">The app to change.</param>
    /// <param name="request">The new connection shape.</param>
    /// <param name="app">The app the process acts for, or none when unset.</param>
    /// <param name="cancellationToken">Cancels the attempt before an answer.</param>
    /// <returns>The record as it now stands.</returns>
    /// <remarks>No overload omits the request: a change needs the connection shape it changes it to.</remarks>
    Task<ApiResult<RegisteredAppResponse>> ChangeConnectionAsync(string slug, ChangeConnectionRequest request, string? app, CancellationToken cancellationToken);

    /// <summary>Renames a registered app, its identity code and recorded slug intact.</summary>
    /// <param name="slug">The app to rename.</param>
    /// <param name="request">The new display name.</param>
    /// <param name="app">The app the process acts for, or none when unset.</param>
    /// <param name="cancellationToken">Cancels the attempt before an answer.</param>
    /// <returns>The record as it now stands.</returns>
    /// <remarks>No overload omits the request: a rename needs the name it renames to.</remarks>
    Task<ApiResult<RegisteredAppResponse>> RenameAsync(string slug, RenameAppRequest request, string? app, CancellationToken cancellationToken);

    /// <summary>Archives a registered app, the operations depending on entitling it refusing until it is restored.</summary>
    /// <param name="slug">The app to archive.</param>
    /// <param name="app">The app the process acts for, or none when unset.</param>
    /// <param name="cancellationToken">Cancels the attempt before an answer.</param>
    /// <returns>The record as it now stands.</returns>
    Task<ApiResult<RegisteredAppResponse>> ArchiveAsync(string slug, string? app, CancellationToken cancellationToken);

    /// <summary>Restores an archived app to registered, a restore of a live one completing nothing.</summary>
    /// <param name="slug">The app to restore.</param>
    /// <param name="app">The app the process acts for, or none when unset.</param>
    /// <param name="cancellationToken">Cancels the attempt before an answer.</param>
    /// <returns>The record as it now stands.</returns>
    Task<ApiResult<RegisteredAppResponse>> RestoreAsync(string slug, string? app, CancellationToken cancellationToken);

    /// <summary>What a registered app serving a product still owes, before a product referencing it carries traffic — ready once the reason says.</summary>
    /// <param name="slug">The app to check.</param>
    /// <param name="app">The app the process acts for, or none when unset.</param>
    /// <param name="cancellationToken">Cancels the attempt before an answer.</param>
    /// <returns>The ready flag and its reason.</returns>
    Task<ApiResult<AppReadinessResponse>> ReadinessAsync(string slug, string? app, CancellationToken cancellationToken);

    /// <returns>Every registered app, both states, in registration order.</returns>
    public Task<ApiResult<RegisteredAppsResponse>> AppsAsync(CancellationToken cancellationToken) => AppsAsync(null, cancellationToken);

    /// <summary>Registers an app and records its connection — a re-registration is an edit, the record (slug, first registration) intact.</summary>
    public Task<ApiResult<RegisteredAppResponse>> RegisterAsync(RegisterAppRequest request, CancellationToken cancellationToken) => RegisterAsync(request, null, cancellationToken);

    /// <summary>Changes a registered app's recorded connection shape, the rest of the record intact.</summary>
    /// <returns>The record as it now stands.</returns>
    public Task<ApiResult<RegisteredAppResponse>> ChangeConnectionAsync(string slug, ChangeConnectionRequest request, CancellationToken cancellationToken) => ChangeConnectionAsync(slug, request, null, cancellationToken);

    /// <summary>Renames a registered app, its identity code and recorded slug intact.</summary>
    /// <returns>The record as it now stands.</returns>
    public Task<ApiResult<RegisteredAppResponse>> RenameAsync(string slug, RenameAppRequest request, CancellationToken cancellationToken) => RenameAsync(slug, request, null, cancellationToken);

    /// <summary>Archives a registered app, the operations depending on entitling it refusing until it is restored.</summary>
    /// <returns>The record as it now stands.</returns>
    public Task<ApiResult<RegisteredAppResponse>> ArchiveAsync(string slug, CancellationToken cancellationToken) => ArchiveAsync(slug, null, cancellationToken);

    /// <summary>Restores an archived app to registered, a restore of a live one completing nothing.</summary>
    /// <returns>The record as it now stands.</returns>
    public Task<ApiResult<RegisteredAppResponse>> RestoreAsync(string slug, CancellationToken cancellationToken) => RestoreAsync(slug, null, cancellationToken);

    /// <summary>What a registered app serving a product still owes, before a product referencing it carries traffic — ready once the reason says.</summary>
    public Task<ApiResult<AppReadinessResponse>> ReadinessAsync(string slug, CancellationToken cancellationToken) => ReadinessAsync(slug, null, cancellationToken);
}
