namespace Jalronor.Sdk.Desktop.Storage;

/// <summary>  The folder the host stores this user's preferences in.  </summary>
public interface IAppDataFolder
{
  /// <summary>  The path of the folder.  </summary>
  string Path { get; }
}
