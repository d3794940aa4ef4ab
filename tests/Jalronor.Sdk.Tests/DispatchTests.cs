/*
 * Exercises the dispatcher over handlers and behaviours that AddApplication finds by scanning this
 * assembly. One Handlers class answers a command, a query, a stream and a command with no result,
 * and one Exclaim class wraps the first three. Scope builds a fresh validated provider on each
 * call, with a scoped dispatcher and publisher and a singleton Heard that collects published
 * titles. A rename raises a domain event on the aggregate, and the handler only enqueues its
 * publication as an after-commit effect. The event therefore reaches RenamedHandler when the unit
 * of work completes, not during the send.
 */
using System.Runtime.CompilerServices;
using Jalronor.Sdk.Application.Commands;
using Jalronor.Sdk.Application.DependencyInjection;
using Jalronor.Sdk.Application.Dispatching;
using Jalronor.Sdk.Application.DomainEvents;
using Jalronor.Sdk.Application.Handlers;
using Jalronor.Sdk.Application.Pipeline;
using Jalronor.Sdk.Application.Queries;
using Jalronor.Sdk.Application.UnitOfWork;
using Jalronor.Sdk.Domain;
using Microsoft.Extensions.DependencyInjection;

namespace Jalronor.Sdk.Tests;

public sealed class DispatchTests
{
    public sealed record Greet(string Name) : ICommand<string>;

    public sealed record Shout(string Word) : IQuery<string>;

    public sealed record Count(int To) : IStreamQuery<int>;

    public sealed record Rename(Note Note, string Title) : ICommand;

    public sealed record Renamed(string Title) : IDomainEvent;

    public sealed class Note : AggregateRoot<Guid>
    {
        /// <summary>
        /// Raise records the event on the aggregate's DomainEvents, which the last test expects to
        /// be empty after publication.
        /// </summary>
        public void Rename(string title) => Raise(new Renamed(title));
    }

    public sealed class Heard
    {
        public List<string> Titles { get; } = [];
    }

    // Found by AddApplication's scan of this assembly, as the application's handlers are.
    public sealed class Handlers(IAfterCommitEffects effects, IDomainEventPublisher publisher)
        : ICommandHandler<Greet, string>, IQueryHandler<Shout, string>, IStreamQueryHandler<Count, int>, ICommandHandler<Rename>
    {
        public Task<string> HandleAsync(Greet command, CancellationToken cancellationToken) => Task.FromResult($"Hello, {command.Name}");

        public Task<string> HandleAsync(Shout query, CancellationToken cancellationToken) => Task.FromResult(query.Word.ToUpperInvariant());

        public async IAsyncEnumerable<int> Handle(Count query, [EnumeratorCancellation] CancellationToken cancellationToken)
        {
            for (var i = 1; i <= query.To; i++)
            {
                await Task.Yield();
                yield return i;
            }
        }

        public Task HandleAsync(Rename command, CancellationToken cancellationToken)
        {
            command.Note.Rename(command.Title);
            // Publication is deferred into the after-commit effects rather than awaited here, so
            // nothing is heard while the completion check runs.
            effects.Enqueue(token => publisher.PublishAsync(command.Note, token));
            return Task.CompletedTask;
        }
    }

    public sealed class Exclaim : IPipelineBehavior<Greet, string>, IPipelineBehavior<Shout, string>, IStreamPipelineBehavior<Count, int>
    {
        /// <summary>
        /// Appends one "!" to the handler's greeting, so "Hello, " plus the name gains a trailing
        /// "!".
        /// </summary>
        public async Task<string> HandleAsync(Greet request, RequestHandlerDelegate<string> next, CancellationToken cancellationToken) => await next() + "!";

        /// <summary>
        /// "hi" is upper-cased to "HI" by the handler, and the behaviour makes it "HI!".
        /// </summary>
        public async Task<string> HandleAsync(Shout request, RequestHandlerDelegate<string> next, CancellationToken cancellationToken) => await next() + "!";

        /// <summary>
        /// Multiplies each streamed item, so Count(3) yields 1, 2, 3 from the handler and 10, 20,
        /// 30 to the caller.
        /// </summary>
        public IAsyncEnumerable<int> Handle(Count request, StreamHandlerDelegate<int> next, CancellationToken cancellationToken) => next().Select(i => i * 10);
    }

    public sealed class RenamedHandler(Heard heard) : IDomainEventHandler<Renamed>
    {
        public Task HandleAsync(Renamed domainEvent, CancellationToken cancellationToken)
        {
            heard.Titles.Add(domainEvent.Title);
            return Task.CompletedTask;
        }
    }

    private static IServiceScope Scope() =>
        new ServiceCollection()
            .AddApplication(typeof(DispatchTests).Assembly)
            .AddScoped<IDispatcher, Dispatcher>()
            .AddScoped<IDomainEventPublisher, DomainEventPublisher>()
            .AddSingleton<Heard>()
            .BuildServiceProvider(validateScopes: true)
            .CreateScope();

    [Fact]
    public async Task A_command_a_query_and_a_stream_pass_through_their_behaviour()
    {
        var dispatcher = Scope().ServiceProvider.GetRequiredService<IDispatcher>();

        Assert.Equal("Hello, Ada!", await dispatcher.SendAsync(new Greet("Ada")));
        Assert.Equal("HI!", await dispatcher.QueryAsync(new Shout("hi")));
        Assert.Equal([10, 20, 30], await dispatcher.Stream(new Count(3)).ToListAsync());
        // Nothing in the assembly handles Unhandled, so QueryAsync throws
        // HandlerNotFoundException.
        await Assert.ThrowsAsync<HandlerNotFoundException>(() => dispatcher.QueryAsync(new Unhandled()));
    }

    public sealed record Unhandled : IQuery<int>;

    [Fact]
    public async Task Domain_events_are_published_once_the_handler_succeeded_and_are_then_cleared()
    {
        var services = Scope().ServiceProvider;
        var note = new Note { Id = Guid.NewGuid() };
        var heard = services.GetRequiredService<Heard>();
        // Starts as true, so the assertion below only passes if the completion callback actually
        // ran and saw no titles.
        var heardBeforeCompletion = true;

        // The second delegate runs after the send, before the after-commit effects. With it
        // returning true, the effects then run and publish "Draft".
        await UnitOfWorkCompletion.RunAsync(
            services,
            () => services.GetRequiredService<IDispatcher>().SendAsync(new Rename(note, "Draft")),
            () =>
            {
                heardBeforeCompletion = heard.Titles.Count > 0;
                return true;
            },
            CancellationToken.None);

        Assert.False(heardBeforeCompletion);
        Assert.Equal(["Draft"], heard.Titles);
        Assert.Empty(note.DomainEvents);
    }
}
