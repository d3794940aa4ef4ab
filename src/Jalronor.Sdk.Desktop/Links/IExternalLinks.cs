namespace Jalronor.Sdk.Desktop.Links;

/// <summary>  Opens a page of the web outside the app, with the browser or the mail client the machine brings.  </summary>
public interface IExternalLinks
{
  /// <summary>
  ///   Hands the link to the machine so it opens it outside the app, in the browser or the mail
  ///   client the machine itself brings.
  /// </summary>
  Task OpenAsync(Uri address, CancellationToken cancellationToken = default);
}
