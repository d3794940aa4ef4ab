namespace Jalronor.Sdk.Application.Telemetry;

/// <summary>
/// The single source of truth for the application-layer telemetry identity: the
/// source/meter names and the dispatch tag/instrument names.
/// </summary>
public static class ApplicationTelemetry
{
    /// <summary>
    /// The single source and meter name of the dispatch instrumentation. One
    /// listener attributing a dispatch carries this name; the SDK bundle is the
    /// only place either is registered.
    /// </summary>
    public const string SourceName = "Jalronor.Sdk.Application";

    /// <summary>
    /// The single source and meter name of the dispatch instrumentation.
    /// </summary>
    public const string MeterName = SourceName;

    /// <summary>
    /// The low-cardinality dispatch kind tag: command, query, or stream.
    /// </summary>
    public const string KindTag = "jalronor.dispatch.kind";

    /// <summary>
    /// The low-cardinality dispatched request type tag.
    /// </summary>
    public const string RequestTag = "jalronor.dispatch.request";

    /// <summary>
    /// The exact number of items a stream dispatch yielded before it completed,
    /// failed, or cancelled.
    /// </summary>
    public const string ItemsTag = "jalronor.dispatch.items";

    /// <summary>
    /// The bounded dispatch outcome tag: succeeded, failed, or cancelled.
    /// </summary>
    public const string OutcomeTag = "jalronor.dispatch.outcome";

    /// <summary>
    /// The thrown exception type on a failed dispatch.
    /// </summary>
    public const string ErrorTag = "error.type";

    /// <summary>
    /// The instrument counting dispatches by kind and request.
    /// </summary>
    public const string DispatchedInstrument = "jalronor.commands.dispatched";

    /// <summary>
    /// The instrument counting failed dispatches by kind, request, and type.
    /// </summary>
    public const string FailedInstrument = "jalronor.commands.failed";

    /// <summary>
    /// The instrument timing dispatch by kind and request.
    /// </summary>
    public const string DurationInstrument = "jalronor.commands.duration";

    /// <summary>
    /// The bounded outcome: the dispatch completed.
    /// </summary>
    public const string Succeeded = "succeeded";

    /// <summary>
    /// The bounded outcome: the dispatch threw a non-cancellation error.
    /// </summary>
    public const string Failed = "failed";

    /// <summary>
    /// The bounded outcome: the consumer cancelled the <b>stream</b>. The sole
    /// non-failure non-success end of the trichotomy, reachable only on the
    /// stream kind (a command or query has no cooperative-cancellation
    /// boundary, so it is never cancelled, and never times out).
    /// </summary>
    public const string Cancelled = "cancelled";

    /// <summary>
    /// The low-cardinality <c>command</c> dispatch-kind value.
    /// </summary>
    public const string Command = "command";

    /// <summary>
    /// The low-cardinality <c>query</c> dispatch-kind value.
    /// </summary>
    public const string Query = "query";

    /// <summary>
    /// The low-cardinality <c>stream</c> dispatch-kind value.
    /// </summary>
    public const string Stream = "stream";
}
