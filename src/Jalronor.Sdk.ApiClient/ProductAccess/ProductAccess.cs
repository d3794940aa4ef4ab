using System.Net;
using Jalronor.Sdk.ApiClient.Entitlements;
using Jalronor.Sdk.ApiClient.Identity;
using Jalronor.Sdk.ApiClient.Results;
using Jalronor.Sdk.ApiClient.Sessions;
using Jalronor.Sdk.Entitlements.Contracts;
using Jalronor.Sdk.Identity.Contracts;
using Jalronor.Sdk.Security.Authorization;
using Microsoft.Extensions.Options;

namespace Jalronor.Sdk.ApiClient.ProductAccess;

/// <summary>
/// signs the holder in and out of a product and decides where they stand from the identity and entitlements services
/// a refused credential answers as a Refusal; a session the API no longer accepts is cleared together with what the product kept
/// </summary>
public sealed class ProductAccess
{
    /// <summary>the problem code the API answers with when the credential is refused</summary>
    public const string InvalidCredentialCode = "identity.access.invalid_credential";

    /// <summary>the problem code the API answers with when the holder's email has not been verified yet</summary>
    public const string NotVerifiedCode = "identity.email.not_verified";

    /// <summary>the permission that administers a tenant's billing</summary>
    public const string BillingPermission = "account.billing";

    private readonly IApiSessionStore _sessions;
    private readonly IIdentityClient _identity;
    private readonly IEntitlementsClient _entitlements;
    private readonly IEnumerable<IClearedOnSignOut> _kept;
    private readonly ProductAccessOptions _product;

    /// <summary>takes the session store, the clients, what is cleared on sign-out and the product's options</summary>
    public ProductAccess(
        IApiSessionStore sessions,
        IIdentityClient identity,
        IEntitlementsClient entitlements,
        IEnumerable<IClearedOnSignOut> kept,
        IOptions<ProductAccessOptions> product)
    {
        ArgumentNullException.ThrowIfNull(sessions);
        ArgumentNullException.ThrowIfNull(identity);
        ArgumentNullException.ThrowIfNull(entitlements);
        ArgumentNullException.ThrowIfNull(kept);
        ArgumentNullException.ThrowIfNull(product);

        _sessions = sessions;
        _identity = identity;
        _entitlements = entitlements;
        _kept = kept;
        // options are read once here, so later configuration changes do not reach this instance
        _product = product.Value;
    }

    /// <summary>raised after the holder has signed out</summary>
    public event Func<Task>? SignedOut;

    /// <summary>where the holder currently stands, for the view to branch on</summary>
    public ProductStanding Standing { get; private set; }

    /// <summary>true when the session was ended by the API rather than asked for</summary>
    public bool SessionEnded { get; private set; }

    /// <summary>the Identity record of who is in</summary>
    public CurrentUserResponse? Person { get; private set; }

    /// <summary>the plan the holder's tenant is on for this product</summary>
    public string? PlanId { get; private set; }

    /// <summary>the name the shell greets the holder by: the display name, else the email, else nothing to say</summary>
    public string Name
    {
        get
        {
            CurrentUserResponse? person = Person;
            if (person is null)
            {
                return string.Empty;
            }

            // a display name of only whitespace falls back to the email; with neither, the name is
            // empty
            return string.IsNullOrWhiteSpace(person.DisplayName) ? (person.Email ?? string.Empty) : person.DisplayName;
        }
    }

    /// <summary>true when what the holder is granted carries write access to billing</summary>
    public bool AdministersBilling =>
        Person?.Access.Any(granted =>
            Access.TryParse(granted, null, out Access access)
            && string.Equals(access.Permission, BillingPermission, StringComparison.Ordinal)
            && access.Satisfies(AccessLevel.Write))
        ?? false;

    /// <summary>reads the session and decides the standing, so every screen asks the same question in the same order</summary>
    public async Task<ProductStanding> StandingAsync(CancellationToken cancellationToken = default)
    {
        ApiSession? session = await _sessions.ReadAsync(cancellationToken).ConfigureAwait(false);
        // with no stored session the API is not asked, and only the person and plan are dropped;
        // what the product kept stays
        if (session is null)
        {
            Forget();
            Standing = ProductStanding.SignedOut;
            return ProductStanding.SignedOut;
        }

        ProductStanding standing = await DecideAsync(cancellationToken).ConfigureAwait(false);
        Standing = standing;
        return standing;
    }

    /// <summary>clears what the product kept and decides the standing again without signing out</summary>
    public async Task<ProductStanding> CheckAgainAsync(CancellationToken cancellationToken = default)
    {
        // the stored session is not read here, and SessionEnded keeps its last value
        await ForgetWhatWasKeptAsync(cancellationToken).ConfigureAwait(false);

        ProductStanding standing = await DecideAsync(cancellationToken).ConfigureAwait(false);
        Standing = standing;
        return standing;
    }

    /// <summary>signs in on the credential given, clearing what the product kept of any earlier session</summary>
    public async Task<ProductAnswer> SignInAsync(SignInRequest request, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(request);

        ApiResult<AccessResponse> access = await _identity.SignInAsync(request, cancellationToken).ConfigureAwait(false);
        if (access.IsFailure)
        {
            return Refused(access.Problem);
        }

        // cleared only once the credential is accepted and before deciding, so nothing kept from
        // an earlier holder mixes into the new standing
        await ForgetWhatWasKeptAsync(cancellationToken).ConfigureAwait(false);

        ProductStanding standing = await DecideAsync(cancellationToken).ConfigureAwait(false);
        // reset after deciding, so a session ended during this sign-in reads as a refusal, not as
        // ended
        SessionEnded = false;
        Standing = standing;

        return standing == ProductStanding.SignedOut
            ? new ProductAnswer { Standing = standing, Refusal = ProductRefusal.Refused }
            : new ProductAnswer { Standing = standing };
    }

    /// <summary>asks for the verification mail to be sent again</summary>
    public async Task<ProductAnswer> ResendVerificationAsync(CancellationToken cancellationToken = default)
    {
        ApiResult<EmailVerificationResponse> result = await _identity.ResendEmailVerificationAsync(cancellationToken).ConfigureAwait(false);
        return result.IsSuccess
            ? new ProductAnswer { Standing = Standing }
            : Refused(result.Problem);
    }

    /// <summary>signs out and forgets who was in</summary>
    public async Task SignOutAsync(CancellationToken cancellationToken = default)
    {
        // the API's answer is not checked; local state is dropped once the call returns, and stays
        // as it was if it throws
        await _identity.SignOutAsync(cancellationToken).ConfigureAwait(false);
        Forget();
        SessionEnded = false;
        Standing = ProductStanding.SignedOut;

        // copied so the null check and the call see the same handlers
        Func<Task>? handlers = SignedOut;
        if (handlers is not null)
        {
            foreach (Func<Task> handler in handlers.GetInvocationList().Cast<Func<Task>>())
            {
                await handler().ConfigureAwait(false);
            }
        }
    }

    private async Task<ProductStanding> DecideAsync(CancellationToken cancellationToken)
    {
        ApiResult<CurrentUserResponse> me = await _identity.MeAsync(cancellationToken).ConfigureAwait(false);
        // a failure that is out of reach keeps the session and the person from before; any other
        // failure ends the session
        if (me is null || !me.IsSuccess || me.Value is null)
        {
            return IsOutOfReach(me.Problem) ? ProductStanding.Unreachable : await EndedAsync(cancellationToken).ConfigureAwait(false);
        }

        ApiResult<TenantEntitlementResponse> tenant = await _entitlements.TenantAsync(null, cancellationToken).ConfigureAwait(false);
        if (tenant.IsFailure)
        {
            if (IsOutOfReach(tenant.Problem))
            {
                return ProductStanding.Unreachable;
            }

            // only a 401 ends the session; other failures still let the person in without a plan
            if (tenant.Problem?.Status == HttpStatusCode.Unauthorized)
            {
                return await EndedAsync(cancellationToken).ConfigureAwait(false);
            }

            Enter(me.Value, null);
            // only the exact not-verified code asks for verification; every other refusal becomes
            // NoPlan
            return string.Equals(tenant.Problem?.Code, NotVerifiedCode, StringComparison.Ordinal)
                ? ProductStanding.Unverified
                : ProductStanding.NoPlan;
        }

        // not being entitled still enters the person and plan, so the view can name who lacks the
        // feature
        bool entitled = await _entitlements.HasFeatureAsync(_product.Feature, cancellationToken).ConfigureAwait(false);
        // the plan is null when the tenant holds none for this product
        Enter(me.Value, tenant.Value?.PlanOf(_product.Product)?.PlanId);
        return entitled ? ProductStanding.Granted : ProductStanding.NoPlan;
    }

    private async Task<ProductStanding> EndedAsync(CancellationToken cancellationToken)
    {
        // the stored session goes first, so if clearing kept data throws, the next read still
        // finds the holder signed out
        await _sessions.ClearAsync(cancellationToken).ConfigureAwait(false);
        await ForgetWhatWasKeptAsync(cancellationToken).ConfigureAwait(false);
        Forget();
        SessionEnded = true;
        return ProductStanding.SignedOut;
    }

    private async Task ForgetWhatWasKeptAsync(CancellationToken cancellationToken)
    {
        // cleared one after another in registration order; a throw stops the rest
        foreach (IClearedOnSignOut kept in _kept)
        {
            await kept.ClearAsync(cancellationToken).ConfigureAwait(false);
        }
    }

    private void Enter(CurrentUserResponse person, string? planId)
    {
        Person = person;
        PlanId = planId;
    }

    private void Forget()
    {
        Person = null;
        PlanId = null;
    }

    /// <summary>works out why the API said no: out of reach, a rejected credential, or a plain refusal</summary>
    private ProductAnswer Refused(ApiProblem? problem) =>
        new()
        {
            Standing = Standing,
            Refusal = IsOutOfReach(problem)
                ? ProductRefusal.Unreachable
                : string.Equals(problem?.Code, InvalidCredentialCode, StringComparison.Ordinal)
                    ? ProductRefusal.InvalidCredential
                    : ProductRefusal.Refused,
            Detail = IsOutOfReach(problem) ? null : problem?.Detail is { Length: > 0 } detail ? detail : null,
        };

    /// <summary>
    /// a failure with no problem attached counts as out of reach, as do the unreachable and timeout
    /// codes and any 5xx status
    /// </summary>
    private static bool IsOutOfReach(ApiProblem? problem) =>
        problem is null
        || problem.Code is "api.unreachable" or "api.timeout"
        || (int)problem.Status >= 500;
}
