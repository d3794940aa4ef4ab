/*
 * Hands an absolute URI to the machine's shell so its default handler opens it, without waiting
 * for that handler.
 */
namespace Jalronor.Sdk.Desktop.Preview
{
    using System.Diagnostics;
    using Jalronor.Sdk.Desktop.Links;

    /// <summary>Opens addresses through the shell of the machine.</summary>
    public sealed class ShellExternalLinks : IExternalLinks
    {
        /// <inheritdoc />
        public Task OpenAsync(Uri address, CancellationToken cancellationToken)
        {
            ArgumentNullException.ThrowIfNull(address);
            cancellationToken.ThrowIfCancellationRequested();

            // With UseShellExecute set, the shell chooses the handler for the address's scheme.
            ProcessStartInfo startInfo = new ProcessStartInfo(address.AbsoluteUri)
            {
                UseShellExecute = true,
            };

            using Process? process = Process.Start(startInfo);

            // The task is already complete once the launch is requested.
            return Task.CompletedTask;
        }
    }
}
