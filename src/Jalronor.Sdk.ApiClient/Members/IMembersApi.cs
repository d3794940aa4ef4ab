/*
 * Declares a Refit client for member endpoints: reading a member's access and sessions, sending,
 * reading and accepting invitations, granting permissions and declaring roles. Each route begins
 * with "./", so it resolves under the base address of the HttpClient the client is built on. Every
 * method returns IApiResponse, so callers check the status rather than catch exceptions for error
 * responses.
 */
using Jalronor.Sdk.Identity.Contracts;
using Refit;
namespace Jalronor.Sdk.ApiClient.Members;
public interface IMembersApi
{
    /// <summary>
    /// App and tenant travel as headers rather than in the route, and the tenant may be null.
    /// </summary>
    [Get("./{id}/access")]
    Task<IApiResponse<MemberAccessResponse>> AccessAsync(Guid id, [Header("X-Jalronor-App")] string app, [Header("X-Jalronor-Tenant")] Guid? tenant, CancellationToken cancellationToken);
    [Get("./{id}/sessions")]
    Task<IApiResponse<SessionsResponse>> SessionsAsync(Guid id, [Header("X-Jalronor-App")] string app, [Header("X-Jalronor-Tenant")] Guid? tenant, CancellationToken cancellationToken);
    [Post("./invitations")]
    Task<IApiResponse<InvitationResponse>> InviteAsync([Body(BodySerializationMethod.Default)] InviteMemberRequest request, [Header("X-Jalronor-App")] string app, [Header("X-Jalronor-Tenant")] Guid? tenant, CancellationToken cancellationToken);
    /// <summary>
    /// These two calls take no app or tenant. Instead, the bool is stored in the request's
    /// properties under "Jalronor.ApiClient.Anonymous", where a message handler can read it.
    /// </summary>
    [Post("./invitations/read")]
    Task<IApiResponse<InvitationOfTokenResponse>> ReadInvitationAsync([Body(BodySerializationMethod.Default)] ReadInvitationRequest request, [Property("Jalronor.ApiClient.Anonymous")] bool anonymous, CancellationToken cancellationToken);
    [Post("./invitations/accept")]
    Task<IApiResponse<AccessResponse>> AcceptInvitationAsync([Body(BodySerializationMethod.Default)] AcceptInvitationRequest request, [Property("Jalronor.ApiClient.Anonymous")] bool anonymous, CancellationToken cancellationToken);
    /// <summary>
    /// The non-generic IApiResponse carries status and headers but no typed body.
    /// </summary>
    [Post("./{id}/permissions")]
    Task<IApiResponse> GrantPermissionAsync(Guid id, [Body(BodySerializationMethod.Default)] GrantPermissionRequest request, [Header("X-Jalronor-App")] string app, [Header("X-Jalronor-Tenant")] Guid? tenant, CancellationToken cancellationToken);
    /// <summary>
    /// Uses PUT, and the response has the same shape as AccessAsync.
    /// </summary>
    [Put("./{id}/roles")]
    Task<IApiResponse<MemberAccessResponse>> DeclareRolesAsync(Guid id, [Body(BodySerializationMethod.Default)] AssignRoleRequest request, [Header("X-Jalronor-App")] string app, [Header("X-Jalronor-Tenant")] Guid? tenant, CancellationToken cancellationToken);
}
