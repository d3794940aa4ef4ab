namespace Jalronor.Sdk.Identity.Contracts;

/// <summary>
/// The well-known route templates and addresses of the management surface. Taking a member
/// acts on <c>/{id}</c>, where <c>id</c> is the member's user identifier.
/// </summary>
public static class MemberRoutes
{
    /// <summary>
    /// The root of the surface.
    /// </summary>
    public const string Prefix = "/members";

    /// <summary>
    /// The members of the caller's tenant.
    /// </summary>
    public const string MembersSegment = "";

    /// <summary>
    /// One member, by user identifier.
    /// </summary>
    public const string MemberSegment = "/{id}";

    /// <summary>
    /// The tenant's registered people, across its users.
    /// </summary>
    public const string PeopleSegment = "/of-the-app/people";

    /// <summary>
    /// The tenant's open sessions.
    /// </summary>
    public const string OpenSessionsSegment = "/of-the-app/open-sessions";

    /// <summary>
    /// The tenant's pending invitations, and inviting one more.
    /// </summary>
    public const string InvitationsSegment = "/invitations";

    /// <summary>
    /// One pending invitation, revoked by identifier.
    /// </summary>
    public const string InvitationSegment = "/invitations/{id}";

    /// <summary>
    /// Accepting an invitation as the invitee.
    /// </summary>
    public const string AcceptInvitationSegment = "/invitations/accept";

    /// <summary>
    /// Reading an invitation without accepting it, as the invitee.
    /// </summary>
    public const string ReadInvitationSegment = "/invitations/read";

    /// <summary>
    /// One member's standing.
    /// </summary>
    public const string AccessSegment = "/{id}/access";

    /// <summary>
    /// One member's roles.
    /// </summary>
    public const string RolesSegment = "/{id}/roles";

    /// <summary>
    /// One role of one member, granted or revoked by identifier.
    /// </summary>
    public const string RoleSegment = "/{id}/roles/{roleId}";

    /// <summary>
    /// One member's direct grants.
    /// </summary>
    public const string PermissionsSegment = "/{id}/permissions";

    /// <summary>
    /// One grant of one member, made or revoked by literal.
    /// </summary>
    public const string PermissionSegment = "/{id}/permissions/{permission}";

    /// <summary>
    /// One member's sessions.
    /// </summary>
    public const string SessionsSegment = "/{id}/sessions";

    /// <summary>
    /// One session of one member, revoked by identifier.
    /// </summary>
    public const string SessionSegment = "/{id}/sessions/{sessionId}";

    /// <summary>
    /// One user's fleet-wide access.
    /// </summary>
    public const string FleetAccessSegment = "/{id}/fleet-access";

    /// <summary>
    /// The members of the caller's tenant.
    /// </summary>
    public const string Members = $"{Prefix}{MembersSegment}";

    /// <summary>
    /// One member, by user identifier.
    /// </summary>
    public const string Member = $"{Prefix}{MemberSegment}";

    /// <summary>
    /// The tenant's registered people.
    /// </summary>
    public const string People = $"{Prefix}{PeopleSegment}";

    /// <summary>
    /// The tenant's open sessions.
    /// </summary>
    public const string OpenSessions = $"{Prefix}{OpenSessionsSegment}";

    /// <summary>
    /// The tenant's invitations.
    /// </summary>
    public const string Invitations = $"{Prefix}{InvitationsSegment}";

    /// <summary>
    /// One invitation, by identifier.
    /// </summary>
    public const string Invitation = $"{Prefix}{InvitationSegment}";

    /// <summary>
    /// Accepting an invitation.
    /// </summary>
    public const string AcceptInvitation = $"{Prefix}{AcceptInvitationSegment}";

    /// <summary>
    /// Reading an invitation without accepting it.
    /// </summary>
    public const string ReadInvitation = $"{Prefix}{ReadInvitationSegment}";

    /// <summary>
    /// One member's standing.
    /// </summary>
    public const string Access = $"{Prefix}{AccessSegment}";

    /// <summary>
    /// One member's roles.
    /// </summary>
    public const string Roles = $"{Prefix}{RolesSegment}";

    /// <summary>
    /// One role of one member.
    /// </summary>
    public const string Role = $"{Prefix}{RoleSegment}";

    /// <summary>
    /// One member's direct grants.
    /// </summary>
    public const string Permissions = $"{Prefix}{PermissionsSegment}";

    /// <summary>
    /// One grant of one member.
    /// </summary>
    public const string Permission = $"{Prefix}{PermissionSegment}";

    /// <summary>
    /// One member's sessions.
    /// </summary>
    public const string Sessions = $"{Prefix}{SessionsSegment}";

    /// <summary>
    /// One session of one member.
    /// </summary>
    public const string Session = $"{Prefix}{SessionSegment}";

    /// <summary>
    /// One user's fleet-wide access.
    /// </summary>
    public const string FleetAccess = $"{Prefix}{FleetAccessSegment}";

    /// <summary>
    /// One user's fleet-wide access.
    /// </summary>
    /// <param name="userId">The user.</param>
    public static string FleetAccessOf(Guid userId) => $"{Prefix}/{userId:D}/fleet-access";

    /// <summary>
    /// The address of one member, by user identifier.
    /// </summary>
    /// <param name="userId">The user.</param>
    public static string MemberOf(Guid userId) => $"{Prefix}/{userId:D}";

    /// <summary>
    /// The address of one invitation.
    /// </summary>
    /// <param name="invitationId">The invitation.</param>
    public static string InvitationOf(Guid invitationId) => $"{Prefix}/invitations/{invitationId:D}";

    /// <summary>
    /// The address of one member's standing.
    /// </summary>
    /// <param name="userId">The user.</param>
    public static string AccessOf(Guid userId) => $"{Prefix}/{userId:D}/access";

    /// <summary>
    /// The address of one member's roles.
    /// </summary>
    /// <param name="userId">The user.</param>
    public static string RolesOf(Guid userId) => $"{Prefix}/{userId:D}/roles";

    /// <summary>
    /// The address of one role of one member.
    /// </summary>
    /// <param name="userId">The user.</param>
    /// <param name="roleId">The role.</param>
    public static string RoleOf(Guid userId, string roleId)
    {
        // A null role identifier throws ArgumentNullException here, before any address is built,
        // so an interpolated null can never yield an address without its last segment.
        ArgumentNullException.ThrowIfNull(roleId);
        // The role identifier is percent-encoded so that it always stays a single path segment,
        // matching the {roleId} placeholder of Role. For example, "a/b" becomes "a%2Fb" and cannot
        // add a segment, and "?" cannot begin a query. The user identifier needs no escaping: the
        // "D" format gives the 36-character hyphenated form with no braces, which fits the {id}
        // placeholder.
        return $"{Prefix}/{userId:D}/roles/{Uri.EscapeDataString(roleId)}";
    }

    /// <summary>
    /// The address of one member's direct grants.
    /// </summary>
    /// <param name="userId">The user.</param>
    public static string PermissionsOf(Guid userId) => $"{Prefix}/{userId:D}/permissions";

    /// <summary>
    /// The address of one grant of one member.
    /// </summary>
    /// <param name="userId">The user.</param>
    /// <param name="permission">The permission.</param>
    public static string PermissionOf(Guid userId, string permission)
    {
        // A null permission throws ArgumentNullException before escaping, in the same way as for a
        // role identifier in RoleOf.
        ArgumentNullException.ThrowIfNull(permission);
        // Only RFC 3986 unreserved characters pass through unchanged: letters, digits, "-", "_",
        // "." and "~". Any other character in a permission literal is encoded, so "members:read"
        // becomes "members%3Aread" and "x/y" becomes "x%2Fy". The result is always exactly one
        // segment under {permission} in Permission.
        return $"{Prefix}/{userId:D}/permissions/{Uri.EscapeDataString(permission)}";
    }

    /// <summary>
    /// The address of one member's sessions.
    /// </summary>
    /// <param name="userId">The user.</param>
    public static string SessionsOf(Guid userId) => $"{Prefix}/{userId:D}/sessions";

    /// <summary>
    /// The address of one session of one member.
    /// </summary>
    /// <param name="userId">The user.</param>
    /// <param name="sessionId">The session.</param>
    public static string SessionOf(Guid userId, Guid sessionId) => $"{Prefix}/{userId:D}/sessions/{sessionId:D}";
}
