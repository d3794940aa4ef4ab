namespace Jalronor.Sdk.Application.Pipeline;

/// <summary>
/// Represents the next step in the stream dispatch pipeline, preserving the
/// stream shape (no <c>await</c>/<c>yield</c> may occur until observation).
/// </summary>
/// <typeparam name="TItem">The item type of the stream.</typeparam>
/// <returns>The bounded asynchronous sequence produced by the next step.</returns>
public delegate System.Collections.Generic.IAsyncEnumerable<TItem> StreamHandlerDelegate<TItem>();
