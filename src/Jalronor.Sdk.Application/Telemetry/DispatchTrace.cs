using System.Diagnostics;
using System.Diagnostics.Metrics;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace Jalronor.Sdk.Application.Telemetry;

/// <summary>
/// Where every handled request is reported, so handling carries a trace named after what was asked
/// of it and a count and a duration of its own, whichever kind of request it is. The names are fixed
/// here: one instrument per measurement rather than one per request, and the type in a tag, because
/// a metric with a name per request type is one nobody can alert on.
///
/// <para>
/// A command or a query is a request/response: one span, one count. A result stream is lazy, so
/// what it reports is how long it took to flow, from the first pull to the end.
/// </para>
/// </summary>
internal static class DispatchTrace
{
    /// <summary>
    /// The name of the activity source and of the meter the application reports through.
    /// </summary>
    internal const string Name = "Jalronor.Sdk.Application";

    private static readonly ActivitySource Source = new(Name);

    private static readonly Meter Instruments = new(Name);

    private static readonly Counter<long> Dispatched = Instruments.CreateCounter<long>(
        "jalronor.commands.dispatched",
        unit: "{dispatch}",
        description: "Commands, queries, stream queries and stream commands dispatched, whatever became of them.");

    private static readonly Counter<long> Failed = Instruments.CreateCounter<long>(
        "jalronor.commands.failed",
        unit: "{dispatch}",
        description: "Dispatches of commands, queries, stream queries and stream commands that ended in a failure; a cancelled stream is not one.");

    private static readonly Histogram<double> Duration = Instruments.CreateHistogram<double>(
        "jalronor.commands.duration",
        unit: "s",
        description: "How long a dispatch took, from the border to the answer, or from the first enumeration of a stream to the end of its flow.");

    /// <summary>
    /// Reports one request/response handling — a command or a query — inside a span of its own, and
    /// records how many such dispatches there were, how many of them ended badly and how long they
    /// took. A failure says what it was in a tag, and is attached to the span as an exception event
    /// in the OpenTelemetry semantic convention.
    /// </summary>
    internal static async Task<TResponse> TrackAsync<TResponse>(
        string kind, Type request, Func<Task<TResponse>> dispatch)
    {
        // The span is null when nothing listens to the source, which is why every use of it is
        // null-conditional; the metrics below are still recorded.
        using var span = Source.StartActivity($"{kind} {request.Name}", ActivityKind.Internal);
        // A raw timestamp rather than a Stopwatch instance, so nothing is allocated per dispatch;
        // Report turns it into elapsed seconds.
        var start = Stopwatch.GetTimestamp();

        span?.SetTag("jalronor.dispatch.kind", kind);
        span?.SetTag("jalronor.dispatch.request", request.FullName);

        try
        {
            // Success is reported only after the awaited answer, so the duration covers the whole
            // handling and not just the start of the task.
            var response = await dispatch();
            Report(span, kind, request, start, "succeeded");
            return response;
        }
        catch (Exception exception)
        {
            Report(span, kind, request, start, "failed", exception);
            throw;
        }
    }

    /// <summary>
    /// Reports one stream of results — a streaming query or a streaming command — inside a span of
    /// its own. Pulling the first item opens it, and reaching the end, the caller stopping, or the
    /// flow failing closes it; the duration recorded is how long the stream took from first to last.
    ///
    /// <para>
    /// This is an iterator: everything before the first <c>yield</c> runs with the first pull, and
    /// everything in the <c>finally</c> runs when it closes, including being disposed before it ended.
    /// </para>
    /// </summary>
    internal static async IAsyncEnumerable<TItem> TrackStream<TItem>(
        string kind,
        Type request,
        Func<CancellationToken, IAsyncEnumerable<TItem>> dispatch,
        [EnumeratorCancellation] CancellationToken cancellationToken)
    {
        using var span = Source.StartActivity($"{kind} {request.Name}", ActivityKind.Internal);
        var start = Stopwatch.GetTimestamp();

        span?.SetTag("jalronor.dispatch.kind", kind);
        span?.SetTag("jalronor.dispatch.request", request.FullName);

        // Counts only items actually handed to the consumer, so a stream stopped after three pulls
        // reports three.
        var items = 0;
        // Set just before a failure is reported, so the finally block does not report the same
        // stream a second time as succeeded.
        var reported = false;
        IAsyncEnumerator<TItem>? iterator = null;

        try
        {
            while (true)
            {
                bool moved;
                TItem item;

                try
                {
                    // Opened inside the guarded block, so a handler that fails to open its stream is
                    // reported as the failure it is.
                    iterator ??= dispatch(cancellationToken).GetAsyncEnumerator(cancellationToken);

                    moved = await iterator.MoveNextAsync().ConfigureAwait(false);
                    // A source that ignores the token and keeps yielding is still stopped at the
                    // next pull, and the stop is reported as cancelled.
                    cancellationToken.ThrowIfCancellationRequested();

                    if (!moved)
                    {
                        break;
                    }

                    item = iterator.Current;
                }
                catch (Exception exception)
                {
                    reported = true;
                    span?.SetTag("jalronor.dispatch.items", items);
                    Report(span, kind, request, start, OutcomeOf(exception, cancellationToken), exception);
                    throw;
                }

                items++;
                // The yield sits outside the guarded block, because an iterator cannot yield
                // inside a try that has a catch; an exception thrown by the consumer while it
                // holds an item is never reported as a failure of the flow.
                yield return item;
            }
        }
        finally
        {
            if (iterator is not null)
            {
                // Disposing the inner enumerator here releases the handler's stream whether the
                // flow ended, failed or the consumer stopped early.
                await iterator.DisposeAsync().ConfigureAwait(false);
            }

            // Set again in finally so the count is on the span for every ending, including the
            // consumer disposing before the end.
            span?.SetTag("jalronor.dispatch.items", items);

            // A flow that is only partly drawn — a consumer that stopped after the items it wanted —
            // is not a failure, and is not reported as one. A failure reported itself above, before
            // it ended the loop.
            if (!reported)
            {
                Report(span, kind, request, start, "succeeded");
            }
        }
    }

    /// <summary>
    /// Only a cancellation that matches the caller's token counts as cancelled; an
    /// OperationCanceledException from some other token is a failure.
    /// </summary>
    private static string OutcomeOf(Exception? failure, CancellationToken cancellationToken) => failure switch
    {
        null => "succeeded",

        // Cancelled is not a failure: somebody asked the flow to end, and it did.
        OperationCanceledException when cancellationToken.IsCancellationRequested => "cancelled",
        _ => "failed",
    };

    private static void Report(
        Activity? span, string kind, Type request, long start, string outcome, Exception? failure = null)
    {
        var tags = new TagList
        {
            { "jalronor.dispatch.kind", kind },
            { "jalronor.dispatch.request", request.FullName },
            { "jalronor.dispatch.outcome", outcome },
        };

        span?.SetTag("jalronor.dispatch.outcome", outcome);

        // A cancelled outcome sets neither status: the span stays unset and no failure is counted,
        // though the dispatch and its duration are.
        if (outcome == "succeeded")
        {
            span?.SetStatus(ActivityStatusCode.Ok);
        }
        else if (outcome == "failed" && failure is not null)
        {
            // A handling that ended in a failure is a failed span with the exception attached, in
            // the names OpenTelemetry put on it — the type as a tag, the message in the status, and
            // an exception event on the span.
            span?.SetTag("error.type", failure.GetType().FullName);
            span?.SetStatus(ActivityStatusCode.Error, failure.Message);
            span?.AddException(failure);

            // TagList is a struct, so this copy takes the error tag without it reaching the
            // dispatch count and duration recorded below.
            var failureTags = tags;
            failureTags.Add("error.type", failure.GetType().FullName);
            Failed.Add(1, failureTags);
        }

        Dispatched.Add(1, tags);
        Duration.Record(Stopwatch.GetElapsedTime(start).TotalSeconds, tags);
    }
}
