/*
 * Each method checks its reference-type arguments, forwards everything to the members API in the
 * order it received it, and converts the response with ApiResults.AsResultAsync. The app and
 * tenant arguments are forwarded as given, null included. Their position varies: MembersAsync,
 * MemberAsync and the invitation and role calls take app before tenant, while PeopleAsync and
 * OpenSessionsAsync take tenant before app, so name these arguments when editing call sites.
 * AcceptInvitationAsync is the only call that touches the session store and clock, through
 * KeptSessions.KeptAsync, the same path IdentityClient uses for its token-pair calls.
 */
using System.ComponentModel;

using Jalronor.Sdk.ApiClient.Results;
using Jalronor.Sdk.ApiClient.Sessions;
using Jalronor.Sdk.Identity.Contracts;

namespace Jalronor.Sdk.ApiClient.Members;

/// <summary>Makes the calls of <c>/api/members</c>.</summary>
/// <remarks><para>Every call returns an <see cref="ApiResult"/> or an <see cref="ApiResult{T}"/>: a 4xx the
/// endpoint answers with is surfaced as a value rather than thrown. <b>Accepting an invitation</b> opens a
/// session, and that session is kept in the session store the same way one opened on sign-in is.</para>
/// <para>The app and tenant context of a call is passed in its <c>app</c> and <c>tenant</c> arguments.</para>
/// <para><b>Member user ids, invitation ids and session ids are <c>Guid</c>.</b></para></remarks>
[EditorBrowsable(EditorBrowsableState.Never)]
internal sealed class MembersClient : IMembersClient
{
    /// <summary>
    /// Every method delegates here exactly once; no call is retried, combined or cached in this
    /// class.
    /// </summary>
    private readonly IMembersApi _api;
    /// <summary>
    /// Read only by AcceptInvitationAsync, which hands it to KeptSessions; no other member of this
    /// class reads, writes or clears it.
    /// </summary>
    private readonly IApiSessionStore _sessions;
    /// <summary>
    /// Also passed only to KeptSessions in AcceptInvitationAsync; this class never reads the clock
    /// itself.
    /// </summary>
    private readonly TimeProvider _time;

    public MembersClient(IMembersApi api, IApiSessionStore sessions, TimeProvider time)
    {
        // A null dependency fails construction with ArgumentNullException rather than surfacing
        // later, in whichever call first reaches the missing field.
        ArgumentNullException.ThrowIfNull(api);
        ArgumentNullException.ThrowIfNull(sessions);
        ArgumentNullException.ThrowIfNull(time);
        _api = api;
        _sessions = sessions;
        _time = time;
    }

    /// <inheritdoc/>
    public async Task<ApiResult<MembersResponse>> MembersAsync(int? page, int? size, string? search,
        string? status, string? app, Guid? tenant, CancellationToken cancellationToken) =>
        await ApiResults.AsResultAsync(_api.MembersAsync(page, size, search, status, app, tenant, cancellationToken)).ConfigureAwait(false);

    /// <inheritdoc/>
    public async Task<ApiResult<PeopleResponse>> PeopleAsync(int? page, int? size, string? search,
        Guid? tenant, string? app, CancellationToken cancellationToken) =>
        await ApiResults.AsResultAsync(_api.PeopleAsync(page, size, search, tenant, app, cancellationToken)).ConfigureAwait(false);

    /// <inheritdoc/>
    public async Task<ApiResult<OpenSessionsResponse>> OpenSessionsAsync(int? page, int? size, Guid? tenant, string? app,
        CancellationToken cancellationToken) =>
        await ApiResults.AsResultAsync(_api.OpenSessionsAsync(page, size, tenant, app, cancellationToken)).ConfigureAwait(false);

    /// <inheritdoc/>
    public async Task<ApiResult<MemberResponse>> MemberAsync(Guid userId, string? app, Guid? tenant,
        CancellationToken cancellationToken) =>
        await ApiResults.AsResultAsync(_api.MemberAsync(userId, app, tenant, cancellationToken)).ConfigureAwait(false);

    /// <inheritdoc/>
    public async Task<ApiResult<InvitationResponse>> InviteAsync(InviteMemberRequest request, string? app, Guid? tenant,
        CancellationToken cancellationToken)
    {
        // Only the body is checked; a null app or tenant is a valid value and is passed on
        // unchanged.
        ArgumentNullException.ThrowIfNull(request);
        return await ApiResults.AsResultAsync(_api.InviteAsync(request, app, tenant, cancellationToken)).ConfigureAwait(false);
    }

    /// <inheritdoc/>
    public async Task<ApiResult<InvitationsResponse>> InvitationsAsync(int? page, int? size, string? app, Guid? tenant,
        CancellationToken cancellationToken) =>
        await ApiResults.AsResultAsync(_api.InvitationsAsync(page, size, app, tenant, cancellationToken)).ConfigureAwait(false);

    /// <inheritdoc/>
    public async Task<ApiResult> RevokeInvitationAsync(Guid invitationId, string? app, Guid? tenant,
        CancellationToken cancellationToken) =>
        await ApiResults.AsResultAsync(_api.RevokeInvitationAsync(invitationId, app, tenant, cancellationToken)).ConfigureAwait(false);

    /// <inheritdoc/>
    public async Task<ApiResult<InvitationOfTokenResponse>> ReadInvitationAsync(ReadInvitationRequest request, CancellationToken cancellationToken)
    {
        // This call has no app or tenant argument, so the request is its only input to check.
        ArgumentNullException.ThrowIfNull(request);

        // Passes anonymous: true, the same flag IdentityClient passes on its session-opening
        // calls, so the read does not depend on a stored session.
        return await ApiResults.AsResultAsync(_api.ReadInvitationAsync(request, anonymous: true, cancellationToken)).ConfigureAwait(false);
    }

    /// <inheritdoc/>
    public async Task<ApiResult<AccessResponse>> AcceptInvitationAsync(AcceptInvitationRequest request,
        CancellationToken cancellationToken)
    {
        // The null check runs before the API call is started, so a null request throws instead of
        // becoming a failed ApiResult.
        ArgumentNullException.ThrowIfNull(request);

        // KeptSessions.KeptAsync receives the call's task, not its awaited response, together with
        // the store and clock, and returns the ApiResult<AccessResponse> that this method passes
        // back as is.
        return await KeptSessions.KeptAsync(_api.AcceptInvitationAsync(request, anonymous: true, cancellationToken), _sessions, _time, cancellationToken).ConfigureAwait(false);
    }

    /// <inheritdoc/>
    public async Task<ApiResult> TurnOffAsync(Guid userId, string? app, Guid? tenant, CancellationToken cancellationToken) =>
        await ApiResults.AsResultAsync(_api.TurnOffAsync(userId, app, tenant, cancellationToken)).ConfigureAwait(false);

    /// <inheritdoc/>
    public async Task<ApiResult<MemberAccessResponse>> AccessAsync(Guid userId, string? app, Guid? tenant,
        CancellationToken cancellationToken) =>
        await ApiResults.AsResultAsync(_api.AccessAsync(userId, app, tenant, cancellationToken)).ConfigureAwait(false);

    /// <inheritdoc/>
    public async Task<ApiResult<SessionsResponse>> SessionsAsync(Guid userId, string? app, Guid? tenant,
        CancellationToken cancellationToken) =>
        await ApiResults.AsResultAsync(_api.SessionsAsync(userId, app, tenant, cancellationToken)).ConfigureAwait(false);

    /// <inheritdoc/>
    public async Task<ApiResult> EndSessionAsync(Guid userId, Guid sessionId, string? app, Guid? tenant,
        CancellationToken cancellationToken) =>
        await ApiResults.AsResultAsync(_api.EndSessionAsync(userId, sessionId, app, tenant, cancellationToken)).ConfigureAwait(false);

    /// <inheritdoc/>
    public async Task<ApiResult> EndSessionsAsync(Guid userId, string? app, Guid? tenant,
        CancellationToken cancellationToken) =>
        await ApiResults.AsResultAsync(_api.EndSessionsAsync(userId, app, tenant, cancellationToken)).ConfigureAwait(false);

    /// <inheritdoc/>
    public async Task<ApiResult<MemberAccessResponse>> DeclareRolesAsync(Guid userId, AssignRoleRequest request,
        string? app, Guid? tenant, CancellationToken cancellationToken)
    {
        // The user id is a Guid value type and needs no check, so only the role body can be null.
        ArgumentNullException.ThrowIfNull(request);

        return await ApiResults.AsResultAsync(_api.DeclareRolesAsync(userId, request, app, tenant, cancellationToken)).ConfigureAwait(false);
    }

    /// <inheritdoc/>
    public async Task<ApiResult> RemoveRoleAsync(Guid userId, string roleId, string? app, Guid? tenant,
        CancellationToken cancellationToken)
    {
        // roleId is a string, and ThrowIfNull rejects only null: an empty or whitespace role id is
        // passed on to the API as it is.
        ArgumentNullException.ThrowIfNull(roleId);

        return await ApiResults.AsResultAsync(_api.RemoveRoleAsync(userId, roleId, app, tenant, cancellationToken)).ConfigureAwait(false);
    }

    /// <inheritdoc/>
    public async Task<ApiResult> GrantPermissionAsync(Guid userId, GrantPermissionRequest request,
        string? app, Guid? tenant, CancellationToken cancellationToken)
    {
        // Same pattern as DeclareRolesAsync: the Guid needs no check, so only the permission body
        // is guarded.
        ArgumentNullException.ThrowIfNull(request);

        return await ApiResults.AsResultAsync(_api.GrantPermissionAsync(userId, request, app, tenant, cancellationToken)).ConfigureAwait(false);
    }

    /// <inheritdoc/>
    public async Task<ApiResult> RevokePermissionAsync(Guid userId, string permission,
        string? app, Guid? tenant, CancellationToken cancellationToken)
    {
        // As with roleId, only null is rejected here; an empty permission string still reaches the
        // API.
        ArgumentNullException.ThrowIfNull(permission);

        return await ApiResults.AsResultAsync(_api.RevokePermissionAsync(userId, permission, app, tenant, cancellationToken)).ConfigureAwait(false);
    }
}
