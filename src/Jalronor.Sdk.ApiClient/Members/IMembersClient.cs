/*
 * Declares the member-related API calls as a Refit contract, and every operation's result comes
 * back wrapped in ApiResult. Most operations have one full signature without a body, plus
 * default-implemented shorter overloads. Each shorter overload forwards to a longer one with null
 * for the arguments it omits, so an implementation only has to supply the full signatures. Request
 * objects are sent as serialized bodies through Refit's Body attribute.
 */
using System.Threading;
using Jalronor.Sdk.ApiClient.Members;
using Jalronor.Sdk.ApiClient.Results;
using Jalronor.Sdk.Identity.Contracts;
using Refit;

namespace Jalronor.Sdk.ApiClient.Members;

/// <summary>
/// Forwarding overloads chain from shortest to longest, so changing a full signature's parameter
/// order means updating every overload that calls it positionally.
/// </summary>
public interface IMembersClient
{
    /// <summary>
    /// Full listing form that every shorter MembersAsync overload ends in; each omitted argument
    /// arrives here as null.
    /// </summary>
    Task<ApiResult<MembersResponse>> MembersAsync(
        int? page = null,
        int? size = null,
        string? search = null,
        string? status = null,
        string? app = null,
        Guid? tenant = null,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Drops search and status by forwarding null for both, and the two shorter MembersAsync
    /// overloads below reach the full form through this one.
    /// </summary>
    Task<ApiResult<MembersResponse>> MembersAsync(
        int? page = null,
        int? size = null,
        string? app = null,
        Guid? tenant = null,
        CancellationToken cancellationToken = default) =>
        MembersAsync(page, size, null, null, app, tenant, cancellationToken);

    /// <summary>
    /// Resolves to the overload above with tenant null, which then adds null search and status; for
    /// example MembersAsync(1, 20, "web", ct) becomes MembersAsync(1, 20, null, null, "web", null,
    /// ct).
    /// </summary>
    Task<ApiResult<MembersResponse>> MembersAsync(
        int? page,
        int? size,
        string? app,
        CancellationToken cancellationToken) =>
        MembersAsync(page, size, app, null, cancellationToken);

    /// <summary>
    /// Passes null app, so the call runs through both overloads above before it reaches the full
    /// form.
    /// </summary>
    Task<ApiResult<MembersResponse>> MembersAsync(
        int? page,
        int? size,
        CancellationToken cancellationToken) =>
        MembersAsync(page, size, null, cancellationToken);

    /// <summary>
    /// Unlike the member, invitation and access calls, PeopleAsync and OpenSessionsAsync put tenant
    /// before app, so positional callers must follow this order.
    /// </summary>
    Task<ApiResult<PeopleResponse>> PeopleAsync(
        int? page = null,
        int? size = null,
        string? search = null,
        Guid? tenant = null,
        string? app = null,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Forwards with app null, and tenant keeps its position ahead of app.
    /// </summary>
    Task<ApiResult<PeopleResponse>> PeopleAsync(
        int? page,
        int? size,
        string? search,
        Guid? tenant,
        CancellationToken cancellationToken) =>
        PeopleAsync(page, size, search, tenant, null, cancellationToken);

    /// <summary>
    /// Uses the same page and size arguments as the listing calls but takes no search argument.
    /// </summary>
    Task<ApiResult<OpenSessionsResponse>> OpenSessionsAsync(
        int? page = null,
        int? size = null,
        Guid? tenant = null,
        string? app = null,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Follows PeopleAsync's tenant-then-app order and passes app as null.
    /// </summary>
    Task<ApiResult<OpenSessionsResponse>> OpenSessionsAsync(
        int? page,
        int? size,
        Guid? tenant,
        CancellationToken cancellationToken) =>
        OpenSessionsAsync(page, size, tenant, null, cancellationToken);

    /// <summary>
    /// Single-member lookup keyed by userId; app and tenant are optional and default to null.
    /// </summary>
    Task<ApiResult<MemberResponse>> MemberAsync(
        Guid userId,
        string? app = null,
        Guid? tenant = null,
        CancellationToken cancellationToken = default);

    Task<ApiResult<MemberResponse>> MemberAsync(
        Guid userId,
        string? app,
        CancellationToken cancellationToken) =>
        MemberAsync(userId, app, null, cancellationToken);

    Task<ApiResult<MemberResponse>> MemberAsync(
        Guid userId,
        CancellationToken cancellationToken) =>
        MemberAsync(userId, null, cancellationToken);

    /// <summary>
    /// The request is serialized as the body while app and tenant are passed as separate arguments;
    /// the two shorter overloads below reach here with null tenant and then null app.
    /// </summary>
    Task<ApiResult<InvitationResponse>> InviteAsync(
        [Body(BodySerializationMethod.Serialized)] InviteMemberRequest request,
        string? app = null,
        Guid? tenant = null,
        CancellationToken cancellationToken = default);

    Task<ApiResult<InvitationResponse>> InviteAsync(
        [Body(BodySerializationMethod.Serialized)] InviteMemberRequest request,
        string? app,
        CancellationToken cancellationToken) =>
        InviteAsync(request, app, null, cancellationToken);

    Task<ApiResult<InvitationResponse>> InviteAsync(
        [Body(BodySerializationMethod.Serialized)] InviteMemberRequest request,
        CancellationToken cancellationToken) =>
        InviteAsync(request, null, cancellationToken);

    /// <summary>
    /// Paging matches MembersAsync, and the same forwarding chain ends here.
    /// </summary>
    Task<ApiResult<InvitationsResponse>> InvitationsAsync(
        int? page = null,
        int? size = null,
        string? app = null,
        Guid? tenant = null,
        CancellationToken cancellationToken = default);

    Task<ApiResult<InvitationsResponse>> InvitationsAsync(
        int? page,
        int? size,
        string? app,
        CancellationToken cancellationToken) =>
        InvitationsAsync(page, size, app, null, cancellationToken);

    Task<ApiResult<InvitationsResponse>> InvitationsAsync(
        int? page,
        int? size,
        CancellationToken cancellationToken) =>
        InvitationsAsync(page, size, null, cancellationToken);

    /// <summary>
    /// Returns a plain ApiResult with no payload, as do the other removal and ending calls below.
    /// </summary>
    Task<ApiResult> RevokeInvitationAsync(
        Guid invitationId,
        string? app = null,
        Guid? tenant = null,
        CancellationToken cancellationToken = default);

    Task<ApiResult> RevokeInvitationAsync(
        Guid invitationId,
        string? app,
        CancellationToken cancellationToken) =>
        RevokeInvitationAsync(invitationId, app, null, cancellationToken);

    Task<ApiResult> RevokeInvitationAsync(
        Guid invitationId,
        CancellationToken cancellationToken) =>
        RevokeInvitationAsync(invitationId, null, cancellationToken);

    /// <summary>
    /// Reading and accepting an invitation take only a request body and a cancellation token with
    /// no default, and they have no app or tenant argument and no shorter overloads.
    /// </summary>
    Task<ApiResult<InvitationOfTokenResponse>> ReadInvitationAsync(
        [Body(BodySerializationMethod.Serialized)] ReadInvitationRequest request,
        CancellationToken cancellationToken);

    Task<ApiResult<AccessResponse>> AcceptInvitationAsync(
        [Body(BodySerializationMethod.Serialized)] AcceptInvitationRequest request,
        CancellationToken cancellationToken);

    /// <summary>
    /// TurnOffAsync, AccessAsync, SessionsAsync and EndSessionsAsync share one shape: a userId plus
    /// optional app and tenant, with overloads that null out tenant and then app.
    /// </summary>
    Task<ApiResult> TurnOffAsync(
        Guid userId,
        string? app = null,
        Guid? tenant = null,
        CancellationToken cancellationToken = default);

    Task<ApiResult> TurnOffAsync(
        Guid userId,
        string? app,
        CancellationToken cancellationToken) =>
        TurnOffAsync(userId, app, null, cancellationToken);

    Task<ApiResult> TurnOffAsync(
        Guid userId,
        CancellationToken cancellationToken) =>
        TurnOffAsync(userId, null, cancellationToken);

    Task<ApiResult<MemberAccessResponse>> AccessAsync(
        Guid userId,
        string? app = null,
        Guid? tenant = null,
        CancellationToken cancellationToken = default);

    Task<ApiResult<MemberAccessResponse>> AccessAsync(
        Guid userId,
        string? app,
        CancellationToken cancellationToken) =>
        AccessAsync(userId, app, null, cancellationToken);

    Task<ApiResult<MemberAccessResponse>> AccessAsync(
        Guid userId,
        CancellationToken cancellationToken) =>
        AccessAsync(userId, null, cancellationToken);

    Task<ApiResult<SessionsResponse>> SessionsAsync(
        Guid userId,
        string? app = null,
        Guid? tenant = null,
        CancellationToken cancellationToken = default);

    Task<ApiResult<SessionsResponse>> SessionsAsync(
        Guid userId,
        string? app,
        CancellationToken cancellationToken) =>
        SessionsAsync(userId, app, null, cancellationToken);

    Task<ApiResult<SessionsResponse>> SessionsAsync(
        Guid userId,
        CancellationToken cancellationToken) =>
        SessionsAsync(userId, null, cancellationToken);

    /// <summary>
    /// Targets one session of one user, so both ids are required and come before the optional app
    /// and tenant.
    /// </summary>
    Task<ApiResult> EndSessionAsync(
        Guid userId,
        Guid sessionId,
        string? app = null,
        Guid? tenant = null,
        CancellationToken cancellationToken = default);

    Task<ApiResult> EndSessionAsync(
        Guid userId,
        Guid sessionId,
        string? app,
        CancellationToken cancellationToken) =>
        EndSessionAsync(userId, sessionId, app, null, cancellationToken);

    Task<ApiResult> EndSessionAsync(
        Guid userId,
        Guid sessionId,
        CancellationToken cancellationToken) =>
        EndSessionAsync(userId, sessionId, null, cancellationToken);

    Task<ApiResult> EndSessionsAsync(
        Guid userId,
        string? app = null,
        Guid? tenant = null,
        CancellationToken cancellationToken = default);

    Task<ApiResult> EndSessionsAsync(
        Guid userId,
        string? app,
        CancellationToken cancellationToken) =>
        EndSessionsAsync(userId, app, null, cancellationToken);

    Task<ApiResult> EndSessionsAsync(
        Guid userId,
        CancellationToken cancellationToken) =>
        EndSessionsAsync(userId, null, cancellationToken);

    /// <summary>
    /// Sends the role request as the body and returns a MemberAccessResponse, the same type
    /// AccessAsync returns, while RemoveRoleAsync below returns no payload.
    /// </summary>
    Task<ApiResult<MemberAccessResponse>> DeclareRolesAsync(
        Guid userId,
        [Body(BodySerializationMethod.Serialized)] AssignRoleRequest request,
        string? app = null,
        Guid? tenant = null,
        CancellationToken cancellationToken = default);

    Task<ApiResult<MemberAccessResponse>> DeclareRolesAsync(
        Guid userId,
        [Body(BodySerializationMethod.Serialized)] AssignRoleRequest request,
        string? app,
        CancellationToken cancellationToken) =>
        DeclareRolesAsync(userId, request, app, null, cancellationToken);

    Task<ApiResult<MemberAccessResponse>> DeclareRolesAsync(
        Guid userId,
        [Body(BodySerializationMethod.Serialized)] AssignRoleRequest request,
        CancellationToken cancellationToken) =>
        DeclareRolesAsync(userId, request, null, cancellationToken);

    /// <summary>
    /// roleId is a string while user ids are Guids, so its format is not constrained by the
    /// parameter type.
    /// </summary>
    Task<ApiResult> RemoveRoleAsync(
        Guid userId,
        string roleId,
        string? app = null,
        Guid? tenant = null,
        CancellationToken cancellationToken = default);

    Task<ApiResult> RemoveRoleAsync(
        Guid userId,
        string roleId,
        string? app,
        CancellationToken cancellationToken) =>
        RemoveRoleAsync(userId, roleId, app, null, cancellationToken);

    Task<ApiResult> RemoveRoleAsync(
        Guid userId,
        string roleId,
        CancellationToken cancellationToken) =>
        RemoveRoleAsync(userId, roleId, null, cancellationToken);

    /// <summary>
    /// Permissions are granted through a request body but revoked by a bare permission string in
    /// RevokePermissionAsync, so the two calls differ in shape.
    /// </summary>
    Task<ApiResult> GrantPermissionAsync(
        Guid userId,
        [Body(BodySerializationMethod.Serialized)] GrantPermissionRequest request,
        string? app = null,
        Guid? tenant = null,
        CancellationToken cancellationToken = default);

    Task<ApiResult> GrantPermissionAsync(
        Guid userId,
        [Body(BodySerializationMethod.Serialized)] GrantPermissionRequest request,
        string? app,
        CancellationToken cancellationToken) =>
        GrantPermissionAsync(userId, request, app, null, cancellationToken);

    Task<ApiResult> GrantPermissionAsync(
        Guid userId,
        [Body(BodySerializationMethod.Serialized)] GrantPermissionRequest request,
        CancellationToken cancellationToken) =>
        GrantPermissionAsync(userId, request, null, cancellationToken);

    Task<ApiResult> RevokePermissionAsync(
        Guid userId,
        string permission,
        string? app = null,
        Guid? tenant = null,
        CancellationToken cancellationToken = default);

    Task<ApiResult> RevokePermissionAsync(
        Guid userId,
        string permission,
        string? app,
        CancellationToken cancellationToken) =>
        RevokePermissionAsync(userId, permission, app, null, cancellationToken);

    Task<ApiResult> RevokePermissionAsync(
        Guid userId,
        string permission,
        CancellationToken cancellationToken) =>
        RevokePermissionAsync(userId, permission, null, cancellationToken);
}
