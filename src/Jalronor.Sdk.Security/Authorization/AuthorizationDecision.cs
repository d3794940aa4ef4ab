namespace Jalronor.Sdk.Security.Authorization;

using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Jalronor.Sdk.Domain;
using Jalronor.Sdk.Security.Execution;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

/// <summary>
/// Decides whether the current user may have a request handled, and throws
/// <see cref="AuthorizationDeniedException"/> when not.
/// </summary>
/// <remarks>
/// <para>
/// A request declares what it takes with <see cref="RequiresPermissionAttribute"/>,
/// <see cref="RequiresVerifiedEmailAttribute"/> or rules of its own. Work that declares nothing is
/// refused or let through as <see cref="AuthorizationOptions.Undeclared"/> says; work that declares
/// something is done only for somebody signed in whose grant allows it and whom every rule lets
/// through.
/// </para>
/// </remarks>
/// <typeparam name="TRequest">The request type.</typeparam>
internal static class AuthorizationDecision<TRequest>
    where TRequest : notnull
{
    /// <summary>
    /// Read once per request type: the attributes never change while the process runs.
    /// </summary>
    private static readonly IReadOnlyList<RequiresPermissionAttribute> Permissions =
        [.. typeof(TRequest).GetCustomAttributes<RequiresPermissionAttribute>(inherit: true)];

    private static readonly bool NeedsVerifiedEmail =
        typeof(TRequest).IsDefined(typeof(RequiresVerifiedEmailAttribute), inherit: true);

    /// <summary>
    /// Decides the request.
    /// </summary>
    /// <exception cref="AuthorizationDeniedException">The request is not allowed.</exception>
    public static async Task DecideAsync(
        TRequest request,
        IExecutionContext execution,
        IOptionsMonitor<AuthorizationOptions> options,
        IEnumerable<IAuthorizationRule<TRequest>> rules,
        ILogger logger,
        CancellationToken cancellationToken)
    {
        var ruled = rules.ToList();
        if (Permissions.Count == 0 && !NeedsVerifiedEmail && ruled.Count == 0)
        {
            if (options.CurrentValue.Undeclared == UndeclaredWork.Allow)
            {
                return;
            }

            Deny(logger, AuthorizationErrors.NoPermissionDeclared);
        }

        var user = execution.User;
        if (!user.IsAuthenticated)
        {
            Deny(logger, AuthorizationErrors.NotAuthenticated);
        }

        foreach (var declared in Permissions)
        {
            if (!declared.IsSatisfiedBy(user.Access))
            {
                Deny(logger, AuthorizationErrors.PermissionDeniedFor(declared.Missing(user.Access), declared.Matching));
            }
        }

        if (NeedsVerifiedEmail && !user.IsEmailVerified)
        {
            Deny(logger, AuthorizationErrors.PermissionDenied);
        }

        foreach (var rule in ruled)
        {
            var decided = await rule.DecideAsync(request, cancellationToken).ConfigureAwait(false);
            if (decided.Error is { } refusal)
            {
                Deny(logger, refusal);
            }
        }
    }

    [DoesNotReturn]
    private static void Deny(ILogger logger, Error error)
    {
        logger.LogInformation("{Request} was refused: {Code}.", typeof(TRequest).Name, error.Code);
        throw new AuthorizationDeniedException(error);
    }
}
