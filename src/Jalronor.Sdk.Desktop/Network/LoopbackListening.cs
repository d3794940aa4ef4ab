namespace Jalronor.Sdk.Desktop.Network
{
    using Jalronor.Sdk.Domain;

    /// <summary>What a machine's attempt to listen on the loopback resulted in — bound to a port, or refused for a reason it names.</summary>
    public sealed class LoopbackListening
    {
        /// <summary>
        /// Exactly one of listener and refusal is set, and the outcome matches: success with a
        /// listener, failure with a refusal.
        /// </summary>
        private LoopbackListening(ILoopbackListener? listener, LoopbackRefusal? refusal, Result outcome)
        {
            this.Listener = listener;
            this.Refusal = refusal;
            this.Outcome = outcome;
        }

        /// <summary>The port bound to — or <c>null</c> when the listening was refused.</summary>
        public ILoopbackListener? Listener { get; }

        /// <summary>The reason the listening was refused — or <c>null</c> when the port is open.</summary>
        public LoopbackRefusal? Refusal { get; }

        /// <summary>The reason of the refusal as a domain error — or a success when the port is open.</summary>
        public Result Outcome { get; }

        /// <summary>A listening the port is open to.</summary>
        /// <param name="listener">The port bound to.</param>
        /// <returns>A listening.</returns>
        public static LoopbackListening Listening(ILoopbackListener listener)
        {
            ArgumentNullException.ThrowIfNull(listener);

            return new LoopbackListening(listener, null, Result.Success());
        }

        /// <summary>A refusal for <paramref name="refusal"/>.</summary>
        /// <param name="refusal">The machine's refusal to bind.</param>
        /// <returns>A listening.</returns>
        public static LoopbackListening Refused(LoopbackRefusal refusal) => new LoopbackListening(null, refusal, Result.Failure(LoopbackErrors.Of(refusal)));
    }
}
