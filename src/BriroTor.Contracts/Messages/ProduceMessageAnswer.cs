namespace BriroTor.Contracts.Messages;

public sealed record ProduceMessageAnswer
{
    // Where the message landed when it was written; null when it was refused.
    public ProducedMessage? Produced { get; init; }

    /// <summary>
    /// Why nothing was written. Empty when the message was written.
    /// </summary>
    public IReadOnlyList<ProduceRefusal> Refusals { get; init; } = Array.Empty<ProduceRefusal>();

    /// <summary>
    /// Success is read from Produced alone, and Refusals is not consulted.
    /// </summary>
    public bool IsProduced => Produced is not null;

    public static ProduceMessageAnswer Done(ProducedMessage produced)
    {
        ArgumentNullException.ThrowIfNull(produced);
        // Refusals keeps its empty default here.
        return new ProduceMessageAnswer { Produced = produced };
    }

    public static ProduceMessageAnswer Refused(IReadOnlyList<ProduceRefusal> refusals)
    {
        ArgumentNullException.ThrowIfNull(refusals);

        // An empty list would read as neither written nor refused, so it is rejected.
        if (refusals.Count is 0)
        {
            throw new ArgumentException(
                "A message refused is refused for at least one reason.", nameof(refusals));
        }

        return new ProduceMessageAnswer { Refusals = refusals };
    }
}
