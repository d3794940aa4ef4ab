namespace BriroTor.Application.Updates;

/// <summary>How the release page answered: nothing newer, something newer, or the page unread — its request failed,
/// or the newer release lacks an installer this machine would take. Silence is the safe answer for a check nobody
/// asked for, so every failure to say lands on the third.</summary>
public enum UpdateCheckOutcome
{
    UpToDate,
    Available,
    /// <summary>
    /// Means no answer, not no update: a missing installer lands here too.
    /// </summary>
    Failed,
}
