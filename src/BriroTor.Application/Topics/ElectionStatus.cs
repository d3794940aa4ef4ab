namespace BriroTor.Application.Topics;

/// <summary>How the wait for the leaders an election chose ended.</summary>
public enum ElectionStatus
{
    /// <summary>The wait is over: the elected leaders show, or the time allowed for them ran out.</summary>
    Settled,
}
