/*
 * Reads a whole file from the local file system, as raw bytes or as UTF-8 text, and wraps the
 * result in a MachineFileReading that holds either the content or a named refusal. Both public
 * methods check the path and pass a deferred read to one shared helper. That helper runs the read
 * and turns not-found, access and I/O failures into refusal values instead of exceptions.
 */
namespace Jalronor.Sdk.Desktop.Machine
{
    using System.Text;
    using Jalronor.Sdk.Desktop.Files;

    /// <summary>The files of a machine, read straight from its file system.</summary>
    public sealed class SystemMachineFiles : IMachineFiles
    {
        /// <inheritdoc />
        public Task<MachineFileReading<byte[]>> ReadBytesAsync(string path, CancellationToken cancellationToken)
        {
            ArgumentException.ThrowIfNullOrWhiteSpace(path);

            return ReadAsync<byte[]>(path, () => File.ReadAllBytesAsync(path, cancellationToken), cancellationToken);
        }

        /// <inheritdoc />
        public Task<MachineFileReading<string>> ReadTextAsync(string path, CancellationToken cancellationToken)
        {
            ArgumentException.ThrowIfNullOrWhiteSpace(path);

            return ReadAsync<string>(path, () => File.ReadAllTextAsync(path, Encoding.UTF8, cancellationToken), cancellationToken);
        }

        private static async Task<MachineFileReading<T>> ReadAsync<T>(string path, Func<Task<T>> read, CancellationToken cancellationToken)
            where T : class
        {
            // Cancellation is checked once before the read starts; exceptions other than the
            // caught kinds, such as a cancellation during the read, reach the caller.
            cancellationToken.ThrowIfCancellationRequested();

            try
            {
                // An empty file still counts as a successful reading, with an empty array or
                // string.
                return MachineFileReading<T>.Read(await read().ConfigureAwait(false));
            }
            catch (Exception reason) when (reason is FileNotFoundException or DirectoryNotFoundException)
            {
                return MachineFileReading<T>.Refused(MachineFileRefusal.NotFound);
            }
            catch (UnauthorizedAccessException) when (!Directory.Exists(path))
            {
                // This clause only counts as Denied when the path is not an existing directory; an
                // access error on a directory falls through to Unavailable below, so this clause
                // must stay first.
                return MachineFileReading<T>.Refused(MachineFileRefusal.Denied);
            }
            catch (Exception reason) when (reason is IOException or UnauthorizedAccessException or NotSupportedException)
            {
                return MachineFileReading<T>.Refused(MachineFileRefusal.Unavailable);
            }
        }
    }
}
