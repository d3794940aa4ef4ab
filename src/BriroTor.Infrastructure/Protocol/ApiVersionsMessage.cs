using System.Buffers;
using System.Reflection;
using System.Text;
using BriroTor.Application.Clusters;
using BriroTor.Domain.Clusters;

namespace BriroTor.Infrastructure.Protocol;

/// <summary>The first exchange on any broker connection – API 18, the one that settles which versions of every
/// other exchange both sides speak.</summary>
internal static class ApiVersionsMessage
{
    /// <summary>Version 3, the newest this client asks; the request is flexible there and carries the client
    /// software's name and version.</summary>
    public const short Latest = 3;

    /// <summary>The name a broker is shown when it has to say who spoke.</summary>
    public const string SoftwareName = "Garvotec";

    /// <summary>The version part of the same pair: the assembly's informational version with every character
    /// other than an ASCII letter, digit, <c>.</c> or <c>-</c> replaced by <c>-</c>, falling back to <c>0</c>
    /// when nothing is left.</summary>
    public static string SoftwareVersion { get; } =
        SoftwareVersionOf(
            typeof(ApiVersionsMessage).Assembly
                .GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion);

    /// <summary>Asks the broker which API versions it speaks.</summary>
    /// <remarks>A broker that refuses version 3 with <c>UNSUPPORTED_VERSION</c> is asked again at version
    /// <c>0</c>, which carries no body; any other error fails the negotiation.</remarks>
    public static async Task<BrokerApiVersions> NegotiateAsync(
        BrokerConnection connection, int brokerId, CancellationToken cancellationToken)
    {
        var answered = Read(
            await connection.SendAsync(KafkaApi.ApiVersions, Latest, WriteLatest, cancellationToken)
                .ConfigureAwait(false),
            Latest, brokerId);
        // Only UNSUPPORTED_VERSION leads to the retry at version 0; every other error goes
        // straight to the check below.
        if (answered.Error == KafkaErrorCodes.UnsupportedVersion)
        {
            answered = Read(
                await connection.SendAsync(KafkaApi.ApiVersions, 0, _ => { }, cancellationToken)
                    .ConfigureAwait(false),
                version: 0, brokerId);
        }

        // Versions is non-null here because Read returns ranges whenever the code is None.
        return answered.Error == KafkaErrorCodes.None
            ? answered.Versions!
            : throw new ProtocolRefusal(ClusterErrors.Failed(
                $"The broker answered ApiVersions with {KafkaErrorCodes.NameOf(answered.Error)}."));
    }

    /// <summary>The software version the protocol will carry: the informational version with each character
    /// the wire does not allow replaced by <c>-</c>, the token trimmed of <c>.</c> and <c>-</c>.</summary>
    internal static string SoftwareVersionOf(string? informational)
    {
        var cleaned = new StringBuilder();
        foreach (var c in informational ?? string.Empty)
        {
            // Any character outside ASCII letters, digits, '.' and '-' becomes '-', so for example
            // "1.2.0+abc" becomes "1.2.0-abc".
            cleaned.Append(char.IsAsciiLetterOrDigit(c) || c is '.' or '-' ? c : '-');
        }

        // Leading and trailing separators are trimmed so the token starts and ends with a letter
        // or digit, and a null or all-symbol input ends up as "0".
        var trimmed = cleaned.ToString().Trim('.', '-');
        return trimmed.Length != 0 ? trimmed : "0";
    }

    // --- encode -------------------------------------------------------------------------------------------

    private static void WriteLatest(IBufferWriter<byte> body)
    {
        KafkaWire.WriteCompactString(body, SoftwareName);
        KafkaWire.WriteCompactString(body, SoftwareVersion);
        KafkaWire.WriteEmptyTaggedFields(body);   // request struct's tag buffer
    }

    // --- decode -------------------------------------------------------------------------------------------

    /// <remarks>Reads the error code and the version ranges at <paramref name="version"/>: a flexible answer
    /// carries a tag buffer after every row, a classic one none. Whatever follows the ranges is not read.</remarks>
    private static (short Error, BrokerApiVersions? Versions) Read(
        ReadOnlyMemory<byte> answer, short version, int brokerId)
    {
        var reader = new SequenceReader<byte>(new ReadOnlySequence<byte>(answer));
        var errorCode = KafkaWire.ReadInt16(ref reader);
        // An error answer returns before the ranges are read, so nothing past the error code is
        // parsed in that case.
        if (errorCode != KafkaErrorCodes.None)
        {
            return (errorCode, null);
        }

        var flexible = ProtocolVersions.IsFlexible(KafkaApi.ApiVersions, version);
        // Flexible versions use a compact array count, while classic versions use an Int32 count;
        // a null array gives zero ranges.
        var count = (flexible ? KafkaWire.ReadCompactArrayCount(ref reader) : KafkaWire.ReadArrayCount(ref reader)).GetValueOrDefault();

        var apis = new List<ApiVersionRange>(count);
        for (var i = 0; i < count; i++)
        {
            apis.Add(new ApiVersionRange
            {
                Api = (KafkaApi)KafkaWire.ReadInt16(ref reader),
                Min = KafkaWire.ReadInt16(ref reader),
                Max = KafkaWire.ReadInt16(ref reader),
            });
            // A flexible answer has a tag buffer after each range, and it must be skipped so the
            // next row stays aligned.
            if (flexible)
            {
                KafkaWire.SkipTaggedFields(ref reader);
            }
        }

        return (errorCode, new BrokerApiVersions { BrokerId = brokerId, Apis = apis });
    }
}
