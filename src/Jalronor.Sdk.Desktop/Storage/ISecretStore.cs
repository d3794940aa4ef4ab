namespace Jalronor.Sdk.Desktop.Storage;

/// <summary>  The secrets the host keeps for the user.  </summary>
public interface ISecretStore
{
  /// <summary>  The secret the user stored under the key, or `null` if there is none.  </summary>
  Task<string?> ReadAsync(string key, CancellationToken cancellationToken);

  /// <summary>  Stores the secret under the key.  </summary>
  Task WriteAsync(string key, string secret, CancellationToken cancellationToken);

  /// <summary>  Forgets the secret the user had stored under the key.  </summary>
  Task DeleteAsync(string key, CancellationToken cancellationToken);
}
