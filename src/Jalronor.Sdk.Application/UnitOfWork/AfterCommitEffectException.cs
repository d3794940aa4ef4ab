namespace Jalronor.Sdk.Application.UnitOfWork;

/// <summary>
/// The work was committed, but an effect that had been waiting for that commit did not happen.
///
/// Raised only when the command succeeded and an effect — something the command asked to be done once
/// it was safe — failed after the work was saved. By then the work is saved and cannot be taken back;
/// the effect did not happen, and somebody has to be told that something did.
///
/// It carries the effect's own failure as its inner exception, so the log says what actually went
/// wrong instead of this wrapper. It is never raised for a command that failed or for a commit that
/// failed.
/// </summary>
public sealed class AfterCommitEffectException : Exception
{
    public AfterCommitEffectException(Exception innerException)
        : base(
            "The work was committed, but an effect waiting for that commit failed and did not happen.",
            Checked(innerException))
    {
    }

    /// <summary>The failure of the effect that did not get to run.</summary>
    public Exception Failure => InnerException!;

    /// <summary>
    /// The null check runs inside the base constructor call, so a null inner exception is rejected
    /// before any base state is built, and Failure can rely on InnerException never being null.
    /// </summary>
    private static Exception Checked(Exception innerException)
    {
        ArgumentNullException.ThrowIfNull(innerException);
        return innerException;
    }
}
