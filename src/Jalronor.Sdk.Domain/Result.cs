namespace Jalronor.Sdk.Domain;

/// <summary>
/// The outcome of work that gives nothing back: a success, or a failure carrying its
/// <see cref="Domain.Error"/>.
/// </summary>
public sealed class Result
{
    private static readonly Result Succeeded = new(null);

    private Result(Error? error)
    {
        Error = error;
    }

    /// <summary>Gets the error the work failed with, or null when it succeeded.</summary>
    public Error? Error { get; }

    /// <summary>The work succeeded.</summary>
    public static Result Success() => Succeeded;

    /// <summary>The work failed with <paramref name="error"/>.</summary>
    public static Result Failure(Error error)
    {
        ArgumentNullException.ThrowIfNull(error);

        return new Result(error);
    }
}
