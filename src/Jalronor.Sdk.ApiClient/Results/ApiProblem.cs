namespace Jalronor.Sdk.ApiClient.Results;

using System.Net;
using System.Text.Json.Serialization;

/// <summary>The problem details the service sent back for a failed request.</summary>
public sealed record ApiProblem
{
    required public HttpStatusCode Status { get; init; }

    public string? Type { get; init; }

    public string? Title { get; init; }

    public string? Detail { get; init; }

    public string? Instance { get; init; }

    /// <summary>
    /// This becomes the domain error's code.
    /// </summary>
    required public string Code { get; init; }

    /// <summary>
    /// The default is empty with ordinal keys, so a reply without errors reads as empty rather than
    /// null.
    /// </summary>
    public IReadOnlyDictionary<string, IReadOnlyList<string>> Errors { get; init; } = new Dictionary<string, IReadOnlyList<string>>(StringComparer.Ordinal);

    public IReadOnlyList<string> Features { get; init; } = [];

    /// <summary>
    /// These are copied into the domain error, and an empty list is the default when the reply has
    /// none.
    /// </summary>
    public IReadOnlyList<string> Subjects { get; init; } = [];

    /// <summary>Turns the problem into a domain error with its code, its detail (or else its title) as the message, and its subjects.</summary>
    internal Domain.Error ToError() => new Domain.Error
    {
        Code = this.Code,
        Message = this.Detail ?? this.Title ?? string.Empty,
        Subjects = this.Subjects,
    };
}
