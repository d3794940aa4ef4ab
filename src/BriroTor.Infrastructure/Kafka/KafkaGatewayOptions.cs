namespace BriroTor.Infrastructure.Kafka;

/// <summary>
///     Time budgets for the calls the gateway waits on, so no wait goes unbounded.
/// </summary>
public sealed class KafkaGatewayOptions
{
    /// <summary>
    ///     The budget every single-shot call carries. 10 seconds.
    /// </summary>
    public static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(10);

    /// <summary>
    ///     The budget a group membership has to close. 5 seconds.
    /// </summary>
    public static readonly TimeSpan DefaultSettleTimeout = TimeSpan.FromSeconds(5);

    /// <summary>
    ///     The budget a read has in which to complete, longer than the single-shot call.
    ///     15 seconds.
    /// </summary>
    public static readonly TimeSpan DefaultReadTimeout = TimeSpan.FromSeconds(15);

    /// <summary>
    ///     The budget a produced record's delivery report has to arrive in. 30 seconds.
    /// </summary>
    public static readonly TimeSpan DefaultProduceTimeout = TimeSpan.FromSeconds(30);

    /// <summary>
    ///     Bounds the producer's close. 5 seconds.
    /// </summary>
    public static readonly TimeSpan DefaultFlushTimeout = TimeSpan.FromSeconds(5);

    /// <summary>
    ///     How long a single-shot call may wait on the library.
    /// </summary>
    public TimeSpan Timeout { get; set; } = DefaultTimeout;

    /// <summary>
    ///     How long a group membership has to close.
    /// </summary>
    public TimeSpan SettleTimeout { get; set; } = DefaultSettleTimeout;

    /// <summary>
    ///     How long a read has in which to complete.
    /// </summary>
    public TimeSpan ReadTimeout { get; set; } = DefaultReadTimeout;

    /// <summary>
    ///     How long a produced record's delivery report may take.
    /// </summary>
    public TimeSpan ProduceTimeout { get; set; } = DefaultProduceTimeout;

    /// <summary>
    ///     How long disposal waits for accepted messages to land before the producer is destroyed.
    /// </summary>
    public TimeSpan FlushTimeout { get; set; } = DefaultFlushTimeout;
}
