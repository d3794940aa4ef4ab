using System.Net.Http;
using System.Runtime.ExceptionServices;
using Polly;
using Polly.Timeout;
using Refit;

namespace Jalronor.Sdk.ApiClient.Results;

/// <summary>
/// Lifts a <see cref="Task{IApiResponse}"/> into an <see cref="ApiResult"/>.
/// </summary>
public static class ApiResults
{
    /// <summary>
    /// Awaits the response: success, or the API's problem; an API that does not
    /// answer becomes a problem too, while the caller's own cancellation is let through.
    /// </summary>
    /// <param name="response">The call to lift; must not be null.</param>
    /// <returns>The outcome; never null.</returns>
    /// <exception cref="OperationCanceledException">
    /// When the caller cancelled the call: it is the caller's to handle, and is
    /// not turned into a problem.
    /// </exception>
    public static async Task<ApiResult> AsResultAsync(this Task<IApiResponse> response)
    {
        // Checked before the try, so a null task throws ArgumentNullException instead of being
        // filtered as a call failure.
        ArgumentNullException.ThrowIfNull(response);

        try
        {
            // Disposing the response releases its content and connection; the problem has already
            // copied what it needs from the body.
            using var received = await response.ConfigureAwait(false);

            // Success carries nothing, so the body of a successful answer is not read.
            return received.IsSuccessful
                ? ApiResult.Success()
                : ApiResult.Failure(RefusalOf(received));
        }
        catch (Exception failure) when (IsOfTheCallAndNotOfTheCaller(failure))
        {
            return ApiResult.Failure(ApiProblemReader.OfNoAnswer(failure));
        }
    }

    /// <summary>
    /// Awaits the response: its content, or the API's problem; an API that does
    /// not answer becomes a problem too, while the caller's own cancellation is let through.
    /// </summary>
    /// <typeparam name="T">The content's Domain projection.</typeparam>
    /// <param name="response">The call to lift; must not be null.</param>
    /// <returns>The outcome; never null.</returns>
    /// <exception cref="OperationCanceledException">
    /// When the caller cancelled the call: it is the caller's to handle, and is
    /// not turned into a problem.
    /// </exception>
    public static async Task<ApiResult<T>> AsResultAsync<T>(
        this Task<IApiResponse<T>> response)
    {
        ArgumentNullException.ThrowIfNull(response);

        try
        {
            using var received = await response.ConfigureAwait(false);

            // Content may be null on a success with an empty body; the null-forgiving operator
            // passes that through unchecked.
            return received.IsSuccessful
                ? ApiResult<T>.Success(received.Content!)
                : ApiResult<T>.Failure(RefusalOf(received));
        }
        catch (Exception failure) when (IsOfTheCallAndNotOfTheCaller(failure))
        {
            return ApiResult<T>.Failure(ApiProblemReader.OfNoAnswer(failure));
        }
    }

    /// <summary>
    /// An answered refusal, or the failure when no answer came: Refit's summary,
    /// whose inner exception is the transport's or the pipeline's.
    /// </summary>
    /// <param name="received">The response; its disposal belongs to the caller.</param>
    /// <returns>The problem; never null.</returns>
    private static ApiProblem RefusalOf(IApiResponse received)
    {
        // A request error means no usable answer came; otherwise the answer arrived, and only a
        // body that failed to decode is passed on as text.
        if (!received.HasRequestError(out var failed))
            return ApiProblemReader.Read(
                received.StatusCode.GetValueOrDefault(),
                received.HasResponseError(out var undecodable) ? undecodable.Content : null,
                received.ReasonPhrase);

        // Refit wraps the real failure; classifying the inner one lets a timeout or transport
        // error be told from the caller's cancellation.
        var underlying = failed.InnerException ?? failed;
        // The caller's cancellation is rethrown with its original stack, matching what the catch
        // filters let through.
        if (!IsOfTheCallAndNotOfTheCaller(underlying))
            ExceptionDispatchInfo.Capture(underlying).Throw();

        return ApiProblemReader.OfNoAnswer(underlying);
    }

    /// <summary>
    /// Whether a failure is the call's to answer with a problem, rather than the
    /// caller's to handle: a cancellation the caller did not ask for, such as a
    /// timeout, is the call's.
    /// </summary>
    private static bool IsOfTheCallAndNotOfTheCaller(Exception failure) => failure switch
    {
        OperationCanceledException cancellation =>
            cancellation.InnerException is TimeoutException ||
            !cancellation.CancellationToken.IsCancellationRequested,
        HttpRequestException or TimeoutException or ExecutionRejectedException => true,
        _ => false,
    };
}
