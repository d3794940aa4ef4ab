/*
 * Opens an address with the system launcher and turns an unhandled launch into an exception.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Jalronor.Sdk.Desktop.Links;
using Microsoft.Maui.ApplicationModel;

namespace Jalronor.Sdk.Desktop.Maui.Links;

public sealed class MauiExternalLinks : IExternalLinks
{
    public async Task OpenAsync(Uri address, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(address);
        cancellationToken.ThrowIfCancellationRequested();

        // False means the system found nothing to open the address, so the call fails instead of
        // completing silently.
        if (!await Launcher.Default.OpenAsync(address))
            throw new InvalidOperationException($"The system opened nothing for '{address}'.");
    }
}
