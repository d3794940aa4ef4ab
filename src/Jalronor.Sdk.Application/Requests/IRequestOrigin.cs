namespace Jalronor.Sdk.Application.Requests;

/// <summary>
/// Declares the online origin a flow's request targets, as typed intent. The
/// HTTP layer resolves it against the absolute <c>OnlineBaseUrl</c> per dispatch;
/// the transport never composes absolute URLs. Flow-specific headers and bodies
/// stay owned by each request.
/// </summary>
public interface IRequestOrigin
{
    /// <summary>
    /// The online origin (scheme, host, port) the request targets. Path and
    /// query remain relative and request-owned.
    /// </summary>
    System.Uri? Origin { get; }
}
