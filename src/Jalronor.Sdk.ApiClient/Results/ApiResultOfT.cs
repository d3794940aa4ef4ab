using Jalronor.Sdk.Domain;

namespace Jalronor.Sdk.ApiClient.Results;

/// <summary>
/// The outcome of an API call that carries a body – the projected bodies of any
/// endpoint that sends one.
/// </summary>
public sealed class ApiResult<T>
{
    private ApiResult(bool isSuccess, T value, ApiProblem? problem)
    {
        IsSuccess = isSuccess;
        Value = value;
        Problem = problem;
        Error = problem?.ToError();
    }

    /// <summary>Whether the call succeeded.</summary>
    public bool IsSuccess { get; }

    /// <summary>Whether the call failed.</summary>
    public bool IsFailure => !IsSuccess;

    /// <summary>
    /// The Domain projection the content arrived as; default when the call failed, so
    /// nothing is fabricated in place of what did not arrive.
    /// </summary>
    public T Value { get; }

    /// <summary>The Domain error, or null on success.</summary>
    public Error? Error { get; }

    /// <summary>The problem as the API sent it, feature, limit and validation members intact;
    /// null on success.</summary>
    public ApiProblem? Problem { get; }

    /// <summary>
    /// A successful outcome.
    /// </summary>
    /// <param name="value">The content just received.</param>
    public static ApiResult<T> Success(T value) => new(true, value, null);

    /// <summary>
    /// A failed outcome, carrying its full problem.
    /// </summary>
    /// <param name="problem">The problem; never null.</param>
    public static ApiResult<T> Failure(ApiProblem problem)
    {
        ArgumentNullException.ThrowIfNull(problem);
        return new ApiResult<T>(false, default!, problem);
    }
}
