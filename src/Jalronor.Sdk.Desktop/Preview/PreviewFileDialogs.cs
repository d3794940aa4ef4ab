namespace Jalronor.Sdk.Desktop.Preview
{
    using Jalronor.Sdk.Desktop.Files;
    using Jalronor.Sdk.Desktop.Storage;
    using Microsoft.Extensions.Configuration;

    /// <summary>The dialogs of a process that has no window system to show them. An opening takes the file that the configuration names, and a save goes into a folder within the app's folder.</summary>
    /// <remarks>
    /// <para>An opening takes its file from the configuration setting <c>DesktopPreview:OpenFile</c>, which is read on each opening. A save writes into a directory named "<c>downloads</c>" within the folder of the app, and creates that directory on first use. When a file of the suggested name already exists there, the save uses the first free name made by appending " (2)", " (3)", … before the extension. The method returns the name that the file was saved under. A save never overwrites a file.</para>
    /// </remarks>
    public sealed class PreviewFileDialogs : IFileDialogs
    {
        /// <summary>The configuration key that an opening reads the path of its file from.</summary>
        public const string OpenFileKey = "DesktopPreview:OpenFile";

        /// <summary>The name, within the folder of the app, the saved files rest in, created on first use.</summary>
        public const string DownloadsFolder = "downloads";

        private readonly IConfiguration _configuration;
        private readonly IAppDataFolder _folder;

        /// <summary>Initializes a new process that opens and saves files.</summary>
        /// <param name="configuration">The configuration that an opening reads its file from, at <see cref="OpenFileKey"/>.</param>
        /// <param name="folder">The folder of the application. A save goes into a folder within it.</param>
        public PreviewFileDialogs(IConfiguration configuration, IAppDataFolder folder)
        {
            ArgumentNullException.ThrowIfNull(configuration);
            ArgumentNullException.ThrowIfNull(folder);

            this._configuration = configuration;
            this._folder = folder;
        }

        /// <inheritdoc />
        public Task<string?> OpenAsync(IReadOnlyList<FileKind> kinds, CancellationToken cancellationToken)
        {
            ArgumentNullException.ThrowIfNull(kinds);
            cancellationToken.ThrowIfCancellationRequested();

            // The key is read on each opening, so a change to the configuration takes effect on
            // the next one; a missing or blank setting counts as a cancelled dialog.
            string? path = this._configuration[OpenFileKey];

            return Task.FromResult(string.IsNullOrWhiteSpace(path) ? null : path);
        }

        /// <inheritdoc />
        public async Task<string?> SaveAsync(string suggestedName, Func<Stream, CancellationToken, Task> write, CancellationToken cancellationToken)
        {
            FileName.ThrowIfNotAFileName(suggestedName, nameof(suggestedName));
            ArgumentNullException.ThrowIfNull(write);
            cancellationToken.ThrowIfCancellationRequested();

            // CreateDirectory does nothing when the folder already exists, so calling it on every
            // save costs little.
            string downloads = Directory.CreateDirectory(Path.Combine(this._folder.Path, DownloadsFolder)).FullName;

            (string path, FileStream stream) = CreateNew(downloads, suggestedName);

            try
            {
                // The stream is disposed before the catch runs, because the file could not be
                // deleted while the stream is still open on it.
                await using (stream)
                {
                    await write(stream, cancellationToken);

                    // A cancellation that the writer ignored still fails the save, and its partial
                    // file is deleted.
                    cancellationToken.ThrowIfCancellationRequested();
                    await stream.FlushAsync(cancellationToken);
                }
            }
            catch
            {
                // A save that fails or is cancelled leaves no partial file behind, and the
                // original exception is rethrown.
                File.Delete(path);
                throw;
            }

            return path;
        }

        /// <summary>Creates the first file in <paramref name="downloads"/> whose name is not yet in use. It tries <paramref name="suggestedName"/> first, and then the stem of that name with " (2)", " (3)", … appended before its extension.</summary>
        private static (string Path, FileStream Stream) CreateNew(string downloads, string suggestedName)
        {
            string stem = Path.GetFileNameWithoutExtension(suggestedName), extension = Path.GetExtension(suggestedName);

            // The loop ends only when a name is free or an error is not a name clash, so "a.txt"
            // is followed by "a (2).txt", "a (3).txt" and so on.
            for (int taken = 1; ; taken++)
            {
                string path = Path.Combine(downloads, taken == 1 ? suggestedName : $"{stem} ({taken}){extension}");

                try
                {
                    // CreateNew fails when the file exists, so checking for and claiming a name is
                    // one step, and a file appearing between two attempts is never overwritten.
                    return (path, new FileStream(path, FileMode.CreateNew, FileAccess.Write, FileShare.Read, bufferSize: 4096, FileOptions.Asynchronous));
                }
                catch (IOException) when (File.Exists(path))
                {
                    // The name is taken — the next one is tried.
                }
            }
        }
    }
}
