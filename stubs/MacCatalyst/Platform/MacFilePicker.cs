// Stands in for MAUI Essentials' FilePicker on Mac Catalyst: the file picked is the one the setting MACCATALYST_PICKED_FILE names; without it the dialog is cancelled.
using Microsoft.Maui.Storage;

namespace Microsoft.MacCatalyst.Platform;

internal sealed class MacFilePicker : IFilePicker
{
    public Task<FileResult?> PickAsync(PickOptions? options = null)
    {
        var picked = Environment.GetEnvironmentVariable("MACCATALYST_PICKED_FILE");
        return Task.FromResult(string.IsNullOrEmpty(picked) ? null : new FileResult(Path.GetFullPath(picked)));
    }

    public async Task<IEnumerable<FileResult>?> PickMultipleAsync(PickOptions? options = null) =>
        await PickAsync(options) is { } picked ? [picked] : [];
}
