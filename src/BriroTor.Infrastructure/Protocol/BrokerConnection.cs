using System.Buffers;
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.IO.Pipelines;
using System.Threading;
using BriroTor.Application.Clusters;

namespace BriroTor.Infrastructure.Protocol;

/// <summary>
/// Several requests share one connection: one task reads every answer and hands it to its caller by the correlation
/// identifier, while the writes are taken one at a time so that no two requests interleave their bytes.
/// </summary>
internal sealed class BrokerConnection : IDisposable
{
    /// <summary>
    /// A length above this is refused instead of read: the broker at the other end is whatever the user typed.
    /// </summary>
    private const int MaximumFrame = 1_024 * 1_024 * 1_024;

    private readonly Stream _stream;
    private readonly string _clientId;
    private readonly PipeReader _reader;
    private readonly PipeWriter _writer;
    private readonly SemaphoreSlim _writing = new(1, 1);
    /// <summary>
    /// Keyed by correlation identifier; an entry lives from just before the write until the
    /// caller's finally removes it, and the reader or a break may complete it first.
    /// </summary>
    private readonly ConcurrentDictionary<int, TaskCompletionSource<byte[]>> _pending = new();
    private readonly CancellationTokenSource _closing = new();
    private int _correlation;
    private volatile Exception? _broken;

    public BrokerConnection(Stream stream, string clientId)
    {
        _stream = stream;
        _clientId = clientId;
        _reader = PipeReader.Create(stream, new StreamPipeReaderOptions(leaveOpen: true));
        _writer = PipeWriter.Create(stream, new StreamPipeWriterOptions(leaveOpen: true));
        // Started before any request can be sent, so the reader is always there for the first
        // answer; it ends only when the connection breaks or is disposed.
        _ = Task.Run(ReadAsync);
    }

    public bool IsBroken => _broken is not null;

    /// <summary>
    /// The answer past its response header only.
    /// </summary>
    public async Task<ReadOnlyMemory<byte>> SendAsync(KafkaApi api, short version, Action<IBufferWriter<byte>> body, CancellationToken cancellationToken)
    {
        ThrowIfBroken();
        // Increments from one, so a connection that sends more than int.MaxValue requests wraps to
        // negative identifiers, which still stay unique among the few waiting at once.
        var correlation = Interlocked.Increment(ref _correlation);

        var request = new ArrayBufferWriter<byte>();
        KafkaWire.WriteInt16(request, (short)api);
        KafkaWire.WriteInt16(request, version);
        KafkaWire.WriteInt32(request, correlation);
        KafkaWire.WriteNullableString(request, _clientId);
        if (ProtocolVersions.IsFlexible(api, version))
        {
            KafkaWire.WriteEmptyTaggedFields(request);
        }
        body(request);

        // Continuations run asynchronously so that completing an answer from the read loop never
        // runs the caller's code on the reader task and stalls every other answer behind it.
        var answer = new TaskCompletionSource<byte[]>(TaskCreationOptions.RunContinuationsAsynchronously);
        // Registered before the write, because the broker can answer before WriteAsync returns and
        // an unregistered answer would be dropped by Dispatch.
        _pending[correlation] = answer;
        try
        {
            await WriteAsync(request.WrittenMemory, cancellationToken).ConfigureAwait(false);
            // Checked again once the answer is registered, since a break that came in between would never fail it and
            // the wait below would only end on cancellation.
            ThrowIfBroken();
            var frame = await answer.Task.WaitAsync(cancellationToken).ConfigureAwait(false);
            return AfterHeader(frame, ProtocolVersions.HasFlexibleResponseHeader(api, version));
        }
        finally
        {
            // Whether it was answered, abandoned or left to the teardown, so the registry does not outlive the caller.
            _pending.TryRemove(correlation, out _);
        }
    }

    public void Dispose()
    {
        // Breaks first so that every waiting caller is failed with a connection message, not a
        // cancellation, before the read loop is cancelled and the stream closed.
        Break(new IOException("The connection to the broker was closed."));
        _closing.Cancel();
        _stream.Dispose();
    }

    private static ReadOnlyMemory<byte> AfterHeader(byte[] frame, bool flexibleHeader)
    {
        var reader = new SequenceReader<byte>(new ReadOnlySequence<byte>(frame));
        // Kafka response headers begin with the four-byte correlation identifier, which Dispatch
        // has already read.
        reader.Advance(4); // the correlation identifier, already matched
        if (flexibleHeader)
        {
            KafkaWire.SkipTaggedFields(ref reader);
        }
        // For a frame of 20 bytes with a flexible header and no tags, Consumed is 5, so the caller
        // gets the last 15 bytes.
        return frame.AsMemory((int)reader.Consumed);
    }

    private async Task WriteAsync(ReadOnlyMemory<byte> request, CancellationToken cancellationToken)
    {
        await _writing.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            // Every Kafka request is prefixed with its big-endian length, not counting the prefix
            // itself.
            KafkaWire.WriteInt32(_writer, request.Length);
            _writer.Write(request.Span);
            await _writer.FlushAsync(cancellationToken).ConfigureAwait(false);
        }
        catch (Exception caught) when (caught is OperationCanceledException or IOException or ObjectDisposedException)
        {
            // Once bytes left, the broker sits on a frame that never ended: the next caller would write its own after it and
            // be read as part of it, so the connection has to be abandoned.
            Break(caught as IOException ?? new IOException("A request was left half written to the broker.", caught));
            throw;
        }
        finally
        {
            _writing.Release();
        }
    }

    private async Task ReadAsync()
    {
        try
        {
            while (true)
            {
                var result = await _reader.ReadAsync(_closing.Token).ConfigureAwait(false);
                var buffer = result.Buffer;
                while (TryFrame(ref buffer, out var frame))
                {
                    Dispatch(frame);
                }
                // Consumed up to the first unfinished frame and examined to the end, so the next
                // read waits for more bytes instead of returning the same partial frame.
                _reader.AdvanceTo(buffer.Start, buffer.End);
                if (result.IsCompleted)
                {
                    Break(new IOException("The broker closed the connection."));
                    break;
                }
            }
        }
        catch (Exception caught)
        {
            Break(caught as IOException ?? new IOException("The connection to the broker broke.", caught));
        }
        finally
        {
            await _reader.CompleteAsync().ConfigureAwait(false);
        }
    }

    private static bool TryFrame(ref ReadOnlySequence<byte> buffer, out byte[] frame)
    {
        frame = Array.Empty<byte>();
        var reader = new SequenceReader<byte>(buffer);
        if (!reader.TryReadBigEndian(out int size))
        {
            return false;
        }
        // Below four bytes not even a correlation identifier fits; a negative size read from a
        // garbled stream lands here as well.
        if (size is < 4 or > MaximumFrame)
        {
            throw new InvalidDataException($"An answer of {size} bytes is not one of Kafka.");
        }
        if (reader.Remaining < size)
        {
            return false;
        }
        // Copied out because the pipe's buffers are reused once AdvanceTo is called.
        frame = buffer.Slice(4, size).ToArray();
        buffer = buffer.Slice(4 + size);
        return true;
    }

    private void Dispatch(byte[] frame)
    {
        var correlation = BinaryPrimitives.ReadInt32BigEndian(frame);
        // An answer to a caller that already gave up is no longer registered and is dropped.
        if (_pending.TryRemove(correlation, out var answer))
        {
            answer.TrySetResult(frame);
        }
    }

    private void Break(Exception reason)
    {
        // Only the first reason is kept, so later breaks during teardown do not hide the cause.
        _broken ??= reason;
        foreach (var answer in _pending.Values)
        {
            answer.TrySetException(new IOException(reason.Message, reason));
        }
    }

    private void ThrowIfBroken()
    {
        if (_broken is { } reason)
        {
            throw new IOException(reason.Message, reason);
        }
    }
}
