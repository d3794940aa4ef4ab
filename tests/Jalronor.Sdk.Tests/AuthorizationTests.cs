/*
 * Checks that a stream query declaring a write-level notes permission is refused when the
 * signed-in user's single grant is weaker, and runs when it is an owner grant. Each Export call
 * builds a new provider with the handler scan, the authorization stream behaviour, a fixed
 * execution context and null loggers, and streams the query from a scoped dispatcher. The refusal
 * only appears once the stream is enumerated, which is why ToListAsync sits inside the assertion.
 */
using System.Runtime.CompilerServices;
using Jalronor.Sdk.Application.DependencyInjection;
using Jalronor.Sdk.Application.Dispatching;
using Jalronor.Sdk.Application.Handlers;
using Jalronor.Sdk.Application.Pipeline;
using Jalronor.Sdk.Application.Queries;
using Jalronor.Sdk.Domain.Identifiers;
using Jalronor.Sdk.Security.Authorization;
using Jalronor.Sdk.Security.Execution;
using Jalronor.Sdk.Security.Identity;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace Jalronor.Sdk.Tests;

public sealed class AuthorizationTests
{
    [RequiresPermission("notes", AccessLevel.Write)]
    public sealed record ExportNotes : IStreamQuery<string>;

    public sealed class ExportNotesHandler : IStreamQueryHandler<ExportNotes, string>
    {
        public async IAsyncEnumerable<string> Handle(ExportNotes query, [EnumeratorCancellation] CancellationToken cancellationToken)
        {
            // Yields before the single item, so the handler really completes asynchronously.
            await Task.Yield();
            yield return "note";
        }
    }

    /// <summary>
    /// Serves as both the execution context and the current user, returning itself as User. Its
    /// grant holds exactly one access, parsed from the given text.
    /// </summary>
    private sealed class SignedIn(string held) : IExecutionContext, ICurrentUser
    {
        public ICurrentUser User => this;

        public UserId? Id { get; } = Identifier.New<UserId>();

        public string Name => "Ada";

        public AccessGrant Access { get; } = new([Security.Authorization.Access.Parse(held, null)]);

        public bool IsAuthenticated => true;

        public bool IsEmailVerified => true;
    }

    private static IAsyncEnumerable<string> Export(string held) =>
        new ServiceCollection()
            .AddApplication(typeof(AuthorizationTests).Assembly)
            .AddTransient(typeof(IStreamPipelineBehavior<,>), typeof(AuthorizationStreamBehavior<,>))
            .AddSingleton<IExecutionContext>(new SignedIn(held))
            .AddSingleton(typeof(ILogger<>), typeof(NullLogger<>))
            .AddOptions()
            .AddScoped<IDispatcher, Dispatcher>()
            .BuildServiceProvider()
            .CreateScope()
            .ServiceProvider.GetRequiredService<IDispatcher>()
            .Stream(new ExportNotes());

    [Fact]
    public async Task A_request_is_refused_when_the_grant_falls_short_of_the_permission_it_declares()
    {
        var refused = await Assert.ThrowsAsync<AuthorizationDeniedException>(async () => await Export("notes:read").ToListAsync());

        Assert.Equal(AuthorizationErrors.PermissionDeniedCode, refused.Error.Code);
        Assert.Equal("This work takes notes:write, and the user does not have it.", refused.Error.Message);
        // The uppercase owner level parses and satisfies the write requirement, so the handler's
        // one item comes through.
        Assert.Equal(["note"], await Export("notes:OWNER").ToListAsync());
    }
}
