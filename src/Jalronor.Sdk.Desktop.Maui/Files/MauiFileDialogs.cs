using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Maui.Storage;
using Jalronor.Sdk.Desktop.Files;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;

namespace Jalronor.Sdk.Desktop.Maui.Files;

public sealed class MauiFileDialogs : IFileDialogs
{
    private readonly IFilePicker _picker;
    private readonly IFileSaver _saver;

    public MauiFileDialogs(IFilePicker picker, IFileSaver saver)
    {
        ArgumentNullException.ThrowIfNull(picker);
        ArgumentNullException.ThrowIfNull(saver);
        _picker = picker;
        _saver = saver;
    }

    public async Task<string?> OpenAsync(IReadOnlyList<FileKind> kinds, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(kinds);
        cancellationToken.ThrowIfCancellationRequested();
        // An empty list or any IsAny kind means no filter at all.
        var any = kinds.Count == 0 || kinds.Any(kind => kind.IsAny);
        var picked = await _picker.PickAsync(new PickOptions { FileTypes = any ? null : FilterOf(kinds) });
        cancellationToken.ThrowIfCancellationRequested();
        // The dialog filter can be loose (unknown extensions become public.data), so the pick is
        // checked again against the kinds; a mismatch counts as cancelled.
        if (picked is null || (!any && !kinds.Any(kind => kind.Covers(picked.FullPath))))
            return null;
        return picked.FullPath;
    }

    public async Task<string?> SaveAsync(string suggestedName, Func<Stream, CancellationToken, Task> write, CancellationToken cancellationToken)
    {
        FileName.ThrowIfNotAFileName(suggestedName, nameof(suggestedName));
        ArgumentNullException.ThrowIfNull(write);
        cancellationToken.ThrowIfCancellationRequested();
        // Each save gets its own GUID folder in the cache so the file keeps the suggested name
        // without clashing with another save.
        var written = Path.Combine(Directory.CreateDirectory(Path.Combine(FileSystem.Current.CacheDirectory, "saving", Guid.NewGuid().ToString("N"))).FullName, suggestedName);
        try
        {
            // The caller writes into a local file first because the saver needs a readable stream
            // of the finished content.
            await using (var file = new FileStream(written, FileMode.CreateNew, FileAccess.Write, FileShare.None, bufferSize: 4096, FileOptions.Asynchronous))
            {
                await write(file, cancellationToken);
                cancellationToken.ThrowIfCancellationRequested();
                await file.FlushAsync(cancellationToken);
            }
            FileSaverResult saved;
            // Reopened for reading only after the writing stream is disposed and flushed.
            await using (var source = new FileStream(written, FileMode.Open, FileAccess.Read, FileShare.Read, bufferSize: 4096, FileOptions.Asynchronous))
            {
                saved = await _saver.SaveAsync(suggestedName, source, cancellationToken);
            }
            cancellationToken.ThrowIfCancellationRequested();
            // A FileSaveException is treated as the user cancelling and returns null; any other
            // failure is rethrown.
            return saved switch
            {
                { IsSuccessful: true } => saved.FilePath,
                { Exception: FileSaveException } => null,
                _ => throw saved.Exception ?? new InvalidOperationException($"'{suggestedName}' was not saved.")
            };
        }
        finally
        {
            // Removes the temporary folder whether saving succeeded, was cancelled or threw.
            Directory.Delete(Path.GetDirectoryName(written)!, recursive: true);
        }
    }

    private static FilePickerFileType FilterOf(IReadOnlyList<FileKind> kinds)
    {
        // Duplicate extensions across kinds are dropped case-insensitively, e.g. ".MP4" and ".mp4"
        // become one.
        var extensions = kinds.SelectMany(kind => kind.Extensions).Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
        return new FilePickerFileType(new Dictionary<DevicePlatform, IEnumerable<string>>
        {
            [DevicePlatform.WinUI] = extensions,
            [DevicePlatform.MacCatalyst] = extensions.Select(UniformTypeOf).Distinct(StringComparer.Ordinal).ToArray()
        });
    }

    // macOS's AppKit chooser filters on uniform type identifiers rather than raw extensions; an
    // extension with no registered identifier falls back to the data type.
    private static string UniformTypeOf(string extension)
    {
#if MACCATALYST
        // Drops the leading dot, so extensions are expected as ".ext".
        var type = UniformTypeIdentifiers.UTType.CreateFromExtension(extension[1..]);
        return type is null || type.Dynamic ? "public.data" : type.Identifier;
#else
        return "public.data";
#endif
    }
}
