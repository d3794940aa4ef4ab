using Jalronor.Sdk.Domain;

namespace Jalronor.Sdk.ApiClient.Results;

/// <summary>
/// The outcome of an API call with no body to carry – answers that mean only
/// that the API did what was asked.
/// </summary>
public sealed class ApiResult
{
    private ApiResult(bool isSuccess, ApiProblem? problem)
    {
        IsSuccess = isSuccess;
        Problem = problem;
        // Error is derived once here, so it always agrees with Problem: both null on success, both
        // set on failure.
        Error = problem?.ToError();
    }

    /// <summary>Whether the call succeeded.</summary>
    public bool IsSuccess { get; }

    /// <summary>Whether the call failed.</summary>
    public bool IsFailure => !IsSuccess;

    /// <summary>The Domain error, or null on success.</summary>
    public Error? Error { get; }

    /// <summary>The problem as the API sent it, feature, limit and validation members intact;
    /// null on success.</summary>
    public ApiProblem? Problem { get; }

    /// <summary>
    /// A successful outcome.
    /// </summary>
    public static ApiResult Success() => new(true, null);

    /// <summary>
    /// A failed outcome, carrying its full problem.
    /// </summary>
    /// <param name="problem">The problem; never null.</param>
    public static ApiResult Failure(ApiProblem problem)
    {
        // A failure must carry its problem; without one, Error would be null while IsFailure is
        // true.
        ArgumentNullException.ThrowIfNull(problem);
        return new ApiResult(false, problem);
    }
}
