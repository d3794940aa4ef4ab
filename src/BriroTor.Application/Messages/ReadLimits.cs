using BriroTor.Domain.Messages;

namespace BriroTor.Application.Messages;

public static class ReadLimits
{
    // The row count a read uses when it names no limit.
    public const int Default = ReadRequest.DefaultLimit;

    /// <summary>
    /// These are the limits ReadRequest accepts; the handler refuses any other.
    /// </summary>
    public static IReadOnlyList<int> All => ReadRequest.Limits;
}
