namespace Jalronor.Sdk.Desktop.Preview
{
    using Jalronor.Sdk.Desktop.Storage;

    /// <summary>The data folder of a process. It is created under the temporary folder, gets a name of its own for each instance, and is deleted on disposal.</summary>
    public sealed class TemporaryAppDataFolder : IAppDataFolder, IDisposable
    {
        /// <summary>Initializes a new folder that a process keeps its data in.</summary>
        public TemporaryAppDataFolder(string appName)
        {
            ArgumentException.ThrowIfNullOrWhiteSpace(appName);

            // A new GUID folder for each instance keeps previews of the same app from sharing or
            // deleting each other's data.
            this.Path = Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), appName + "-preview", Guid.NewGuid().ToString("N"))).FullName;
        }

        /// <inheritdoc />
        public string Path { get; }

        /// <inheritdoc />
        public void Dispose()
        {
            // Disposing twice, or after the folder has been removed elsewhere, does not throw.
            if (Directory.Exists(this.Path))
            {
                Directory.Delete(this.Path, recursive: true);
            }
        }
    }
}
