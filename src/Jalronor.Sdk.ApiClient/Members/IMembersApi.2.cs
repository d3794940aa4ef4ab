using System;
using System.Threading;
using System.Threading.Tasks;
using Jalronor.Sdk.Identity.Contracts;
using Refit;

namespace Jalronor.Sdk.ApiClient.Members;

/// <summary>
/// The member routes, declared as the app's own assembly carries them: the
/// path is relative to the `members` route prefix on the identity's base
/// address.
/// </summary>
internal interface IMembersApi
{
    /// <summary>The app's members in a page; `search` narrows by name or email.</summary>
    [Get(".")]
    Task<IApiResponse<MembersResponse>> MembersAsync(
        int? page = null,
        int? size = null,
        string? search = null,
        string? status = null,
        [Header("X-Jalronor-App")] string? app = null,
        [Header("X-Jalronor-Tenant")] Guid? tenant = null,
        CancellationToken cancellationToken = default);

    /// <summary>A platform app's people in a page; `search` narrows by name or email, and an open membership carries its roles.</summary>
    [Get("./of-the-app/people")]
    Task<IApiResponse<PeopleResponse>> PeopleAsync(
        int? page = null,
        int? size = null,
        string? search = null,
        Guid? tenant = null,
        [Header("X-Jalronor-App")] string? app = null,
        CancellationToken cancellationToken = default);

    /// <summary>A platform app's own live signings-in in a page, the newest first.</summary>
    [Get("./of-the-app/open-sessions")]
    Task<IApiResponse<OpenSessionsResponse>> OpenSessionsAsync(
        int? page = null,
        int? size = null,
        Guid? tenant = null,
        [Header("X-Jalronor-App")] string? app = null,
        CancellationToken cancellationToken = default);

    /// <summary>A member of the app, by the member's id.</summary>
    [Get("./{id}")]
    Task<IApiResponse<MemberResponse>> MemberAsync(
        Guid id,
        [Header("X-Jalronor-App")] string? app = null,
        [Header("X-Jalronor-Tenant")] Guid? tenant = null,
        CancellationToken cancellationToken = default);

    /// <summary>Invite someone by email: new, or ask one already signed up here to join.</summary>
    [Post("./invitations")]
    Task<IApiResponse<InvitationResponse>> InviteAsync(
        [Body] InviteMemberRequest request,
        [Header("X-Jalronor-App")] string? app = null,
        [Header("X-Jalronor-Tenant")] Guid? tenant = null,
        CancellationToken cancellationToken = default);

    /// <summary>The app's outstanding -- not yet accepted -- invitations in a page.</summary>
    [Get("./invitations")]
    Task<IApiResponse<InvitationsResponse>> InvitationsAsync(
        int? page = null,
        int? size = null,
        [Header("X-Jalronor-App")] string? app = null,
        [Header("X-Jalronor-Tenant")] Guid? tenant = null,
        CancellationToken cancellationToken = default);

    /// <summary>Revoke an outstanding invitation, by its id.</summary>
    [Delete("./invitations/{id}")]
    Task<IApiResponse> RevokeInvitationAsync(
        Guid id,
        [Header("X-Jalronor-App")] string? app = null,
        [Header("X-Jalronor-Tenant")] Guid? tenant = null,
        CancellationToken cancellationToken = default);

    /// <summary>Read the invitation an emailed link carries. Anonymous: the invited person is not signed in, and only they hold the raw token.</summary>
    [Post("./invitations/read")]
    Task<IApiResponse<InvitationOfTokenResponse>> ReadInvitationAsync(
        [Body] ReadInvitationRequest request,
        [Property("Jalronor.ApiClient.Anonymous")] bool anonymous = true,
        CancellationToken cancellationToken = default);

    /// <summary>Accept an emailed invitation: a fresh account, or ask a signed-in person to join a tenant.</summary>
    [Post("./invitations/accept")]
    Task<IApiResponse<AccessResponse>> AcceptInvitationAsync(
        [Body] AcceptInvitationRequest request,
        [Property("Jalronor.ApiClient.Anonymous")] bool anonymous = true,
        CancellationToken cancellationToken = default);

    /// <summary>Turn the membership off, keeping its roles and boundaries for a later turn-on.</summary>
    [Delete("./{id}")]
    Task<IApiResponse> TurnOffAsync(
        Guid id,
        [Header("X-Jalronor-App")] string? app = null,
        [Header("X-Jalronor-Tenant")] Guid? tenant = null,
        CancellationToken cancellationToken = default);

    /// <summary>What this member may do for the app: roles, boundary, effective permissions.</summary>
    [Get("./{id}/access")]
    Task<IApiResponse<MemberAccessResponse>> AccessAsync(
        Guid id,
        [Header("X-Jalronor-App")] string? app = null,
        [Header("X-Jalronor-Tenant")] Guid? tenant = null,
        CancellationToken cancellationToken = default);

    /// <summary>The member's live signings-in for the app, the newest first.</summary>
    [Get("./{id}/sessions")]
    Task<IApiResponse<SessionsResponse>> SessionsAsync(
        Guid id,
        [Header("X-Jalronor-App")] string? app = null,
        [Header("X-Jalronor-Tenant")] Guid? tenant = null,
        CancellationToken cancellationToken = default);

    /// <summary>End one live sign-in (sign out that device), by its session id.</summary>
    [Delete("./{id}/sessions/{sessionId}")]
    Task<IApiResponse> EndSessionAsync(
        Guid id,
        Guid sessionId,
        [Header("X-Jalronor-App")] string? app = null,
        [Header("X-Jalronor-Tenant")] Guid? tenant = null,
        CancellationToken cancellationToken = default);

    /// <summary>End the member's live signings-in for the app.</summary>
    [Delete("./{id}/sessions")]
    Task<IApiResponse> EndSessionsAsync(
        Guid id,
        [Header("X-Jalronor-App")] string? app = null,
        [Header("X-Jalronor-Tenant")] Guid? tenant = null,
        CancellationToken cancellationToken = default);

    /// <summary>Assign the member the app's named roles, replacing what it declared; the granted view comes back.</summary>
    [Put("./{id}/roles")]
    Task<IApiResponse<MemberAccessResponse>> DeclareRolesAsync(
        Guid id,
        [Body] AssignRoleRequest request,
        [Header("X-Jalronor-App")] string? app = null,
        [Header("X-Jalronor-Tenant")] Guid? tenant = null,
        CancellationToken cancellationToken = default);

    /// <summary>Drop one role the app declares from the member.</summary>
    [Delete("./{id}/roles/{roleId}")]
    Task<IApiResponse> RemoveRoleAsync(
        Guid id,
        string roleId,
        [Header("X-Jalronor-App")] string? app = null,
        [Header("X-Jalronor-Tenant")] Guid? tenant = null,
        CancellationToken cancellationToken = default);

    /// <summary>Add a direct permission the member is missing; idempotent.</summary>
    [Post("./{id}/permissions")]
    Task<IApiResponse> GrantPermissionAsync(
        Guid id,
        [Body] GrantPermissionRequest request,
        [Header("X-Jalronor-App")] string? app = null,
        [Header("X-Jalronor-Tenant")] Guid? tenant = null,
        CancellationToken cancellationToken = default);

    /// <summary>Drop a direct permission; not-granted and already-absent both succeed.</summary>
    [Delete("./{id}/permissions/{permission}")]
    Task<IApiResponse> RevokePermissionAsync(
        Guid id,
        string permission,
        [Header("X-Jalronor-App")] string? app = null,
        [Header("X-Jalronor-Tenant")] Guid? tenant = null,
        CancellationToken cancellationToken = default);
}
