using System;
using System.Globalization;
using Jalronor.Sdk.Domain;

namespace BriroTor.Application.Clusters;

/// <summary>
/// Reasons a protocol reading could not be taken.
/// </summary>
public static class ProtocolErrors
{
    /// <summary>
    /// Stable code.
    /// </summary>
    public const string MechanismUnsupportedCode = "garvotec.protocol.mechanism_unsupported";

    /// <summary>
    /// Stable code.
    /// </summary>
    public const string ApiUnsupportedCode = "garvotec.protocol.api_unsupported";

    /// <summary>
    /// The mechanism's name rides as both message and subject, so two
    /// refusals that differ only in which mechanism was named still
    /// compare unequal.
    /// </summary>
    public static Error MechanismUnsupported(string mechanism)
    {
        // A null name throws rather than producing an error with a null subject.
        ArgumentNullException.ThrowIfNull(mechanism);
        return new Error
        {
            Code = MechanismUnsupportedCode,
            Message = mechanism,
            Subjects = new[] { mechanism }
        };
    }

    /// <summary>
    /// The name when it is one the client knows, the number otherwise.
    /// </summary>
    public static Error ApiUnsupported(KafkaApi api)
    {
        // Values the enum does not name fall back to the raw number, formatted invariantly so the
        // subject is the same on every locale: an unnamed value 75 gives "75".
        string name = Enum.IsDefined(api) ? api.ToString() : ((short)api).ToString(CultureInfo.InvariantCulture);
        return new Error
        {
            Code = ApiUnsupportedCode,
            Message = name,
            Subjects = new[] { name }
        };
    }
}
