using Confluent.Kafka;

namespace BriroTor.Infrastructure.Kafka;

/// <summary>
/// An open <c>IProducer&lt;,&gt;</c>, shared by the adapters that write through it.
///
/// It records whether the client has become unusable: a client that fails with a fatal
/// error has stopped, and that error persists on the client for as long as it stays
/// alive, so once one has been seen the client is to be replaced.
/// </summary>
internal sealed class OpenProducer
{
    private Error? _fatal;

    public required IProducer<byte[], byte[]> Producer { get; init; }

    /// <summary>
    /// The fatal error this client has failed with, or <c>null</c> while none has been
    /// reported. A fatal error persists once one occurs, so once
    /// one has been seen this stays until the client is discarded.
    /// </summary>
    public Error? Fatal => Volatile.Read(ref _fatal);

    /// <summary>
    /// A broker's answer to an operation, recorded when it is fatal. Volatile, because
    /// broker events arrive on threads of the client's own.
    /// </summary>
    public void Saw(Error error)
    {
        // Non-fatal errors are ignored, so a recorded fatal error is never overwritten by a later
        // transient one.
        if (error.IsFatal)
        {
            // A later fatal error replaces an earlier one; either way Fatal stays non-null once
            // set.
            Volatile.Write(ref _fatal, error);
        }
    }
}
