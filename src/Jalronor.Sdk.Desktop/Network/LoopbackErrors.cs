namespace Jalronor.Sdk.Desktop.Network
{
    using Jalronor.Sdk.Domain;

    /// <summary>The domain errors for a refusal to listen on a port of the loopback.</summary>
    public static class LoopbackErrors
    {
        /// <summary>The code the port being taken answers with.</summary>
        public const string InUseCode = "loopback.in-use";

        /// <summary>The code the machine forbidding the port answers with.</summary>
        public const string DeniedCode = "loopback.denied";

        /// <summary>The code no port being available at all answers with.</summary>
        public const string UnavailableCode = "loopback.unavailable";

        /// <summary>The error of a refusal to bind.</summary>
        public static Error Of(LoopbackRefusal refusal) => refusal switch
        {
            LoopbackRefusal.InUse => new Error { Code = InUseCode, Message = "The port is in use on the machine.", Subjects = ["InUse"] },
            LoopbackRefusal.Denied => new Error { Code = DeniedCode, Message = "The system does not let the port be listened on.", Subjects = ["Denied"] },
            LoopbackRefusal.Unavailable => new Error { Code = UnavailableCode, Message = "No port can be listened on on this host.", Subjects = ["Unavailable"] },
            _ => throw new ArgumentOutOfRangeException(nameof(refusal), refusal, "Not a refusal of a port of the machine."),
        };
    }
}
