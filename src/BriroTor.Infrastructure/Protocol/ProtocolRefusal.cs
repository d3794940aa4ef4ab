using System;
using Jalronor.Sdk.Domain;

namespace BriroTor.Infrastructure.Protocol;

/// <summary>
/// That the own client of the broker protocol can talk nothing further.
/// </summary>
/// <remarks>
/// Thrown only within the client and the message exchanges of the broker protocol.
/// A cluster or an operation translates it into the single error contract of Jalronor.
/// </remarks>
internal sealed class ProtocolRefusal : Exception
{
    /// <summary>Carries the error; its message is the exception's own.</summary>
    public ProtocolRefusal(Error error)
        : base(error?.Message)
    {
        ArgumentNullException.ThrowIfNull(error);
        Error = error;
    }

    /// <summary>The Jalronor error to answer the call with.</summary>
    public Error Error { get; }
}
