using System.Net;
using System.Text.Json;
using Polly.Timeout;

namespace Jalronor.Sdk.ApiClient.Results;

/// <summary>
/// Reads an <c>application/problem+json</c> answer – RFC 9457, with the
/// <c>code</c> and the two API extensions – and recognises an
/// answer that never arrived.
/// </summary>
internal static class ApiProblemReader
{
    private const string SubjectsExtension = "subjects";

    /// <summary>
    /// Turns an unsuccessful answer into its problem.
    /// </summary>
    /// <param name="status">The status the server gave.</param>
    /// <param name="body">The answer's body; may be empty or not a problem.</param>
    /// <param name="reasonPhrase">The answer's reason phrase, used as the title where it carries none.</param>
    /// <returns>The problem; never null.</returns>
    public static ApiProblem Read(HttpStatusCode status, string? body, string? reasonPhrase)
    {
        // The document is disposed when the method returns; every string taken from it is copied
        // out by GetString before that, so the problem outlives it.
        using var details = Details(body);
        // An empty, non-JSON or non-object body still yields a problem: the server's status, the
        // reason phrase as title, and the unreadable code.
        if (details is null)
            return new ApiProblem
            {
                Status = status,
                Code = "api.unreadable",
                Title = reasonPhrase,
            };

        // Nothing past the root object is checked; each member is read on its own and a wrongly
        // typed one reads as absent rather than failing the whole problem.
        var root = details.RootElement;

        return new ApiProblem
        {
            Status = status,
            Code = Text(root, "code") ?? "api.unreadable",
            Type = Text(root, "type"),
            Title = Text(root, "title") ?? reasonPhrase,
            Detail = Text(root, "detail"),
            Instance = Text(root, "instance"),
            Errors = PerField(root),
            Features = Named(root, "features"),
            Subjects = Named(root, SubjectsExtension),
        };
    }

    /// <summary>
    /// The problem for an answer that never arrived: a timeout, or an API that
    /// could not be reached.
    /// </summary>
    /// <param name="failure">
    /// The failure: the transport's, or the pipeline's, already checked to be
    /// the call's and not its caller's.
    /// </param>
    /// <returns>The problem; never null.</returns>
    public static ApiProblem OfNoAnswer(Exception failure) =>
        failure is TimeoutRejectedException or TimeoutException or OperationCanceledException
            ? new ApiProblem
            {
                Status = 0,
                Code = "api.timeout",
                Detail = "The API did not answer in time.",
            }
            : new ApiProblem
            {
                Status = 0,
                Code = "api.unreachable",
                Detail = "The API could not be reached.",
            };

    private static JsonDocument? Details(string? body)
    {
        if (string.IsNullOrWhiteSpace(body))
            return null;
        try
        {
            var document = JsonDocument.Parse(body);
            // A JSON array, string or number parses but is no problem document; it is disposed
            // here because the caller only disposes what it receives.
            if (document.RootElement.ValueKind != JsonValueKind.Object)
            {
                document.Dispose();
                return null;
            }
            return document;
        }
        catch (JsonException)
        {
            // Only malformed JSON is swallowed; any other exception from parsing reaches the
            // caller.
            return null;
        }
    }

    /// <summary>
    /// A present member of another kind, such as a numeric title, counts as missing, so the
    /// fallbacks above still apply.
    /// </summary>
    private static string? Text(JsonElement root, string name) =>
        root.TryGetProperty(name, out var value) && value.ValueKind is JsonValueKind.String
            ? value.GetString()
            : null;

    /// <summary>
    /// An extension's array of names; empty when it is absent or malformed.
    /// </summary>
    private static IReadOnlyList<string> Named(JsonElement root, string extension)
    {
        // A missing or non-array extension gives an empty list, never null, so callers can
        // enumerate without checking.
        if (!root.TryGetProperty(extension, out var array) ||
            array.ValueKind is not JsonValueKind.Array)
            return [];

        // Non-string entries are dropped silently; duplicates and order are kept as sent.
        return
        [
            .. array
                .EnumerateArray()
                .Where(name => name.ValueKind is JsonValueKind.String)
                .Select(name => name.GetString()!),
        ];
    }

    /// <summary>
    /// The <c>errors</c> object: each name's messages, as the API
    /// wrote them. Empty when the problem carries none.
    /// </summary>
    private static IReadOnlyDictionary<string, IReadOnlyList<string>> PerField(JsonElement root)
    {
        // Ordinal keys keep field names exactly as the API spelled them; "Name" and "name" stay
        // two entries.
        var fields = new Dictionary<string, IReadOnlyList<string>>(StringComparer.Ordinal);
        if (!root.TryGetProperty("errors", out var errors) ||
            errors.ValueKind is not JsonValueKind.Object)
            return fields;

        foreach (var property in errors.EnumerateObject())
        {
            // A field whose value is not an array is skipped entirely rather than kept with no
            // messages.
            if (property.Value.ValueKind is not JsonValueKind.Array)
                continue;

            // The indexer lets a later duplicate name in the JSON replace an earlier one instead
            // of throwing.
            fields[property.Name] =
            [
                .. property.Value
                    .EnumerateArray()
                    .Where(message => message.ValueKind is JsonValueKind.String)
                    .Select(message => message.GetString()!),
            ];
        }

        return fields;
    }
}
