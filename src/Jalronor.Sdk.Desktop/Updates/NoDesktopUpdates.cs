namespace Jalronor.Sdk.Desktop.Updates
{
    /// <summary>The updates an application has when it has no feed configured at all, and so nothing is ever offered.</summary>
    public sealed class NoDesktopUpdates : IDesktopUpdates
    {
        /// <inheritdoc />
        public Task<DesktopUpdate?> CheckAsync(CancellationToken cancellationToken)
        {
            // Cancellation is still honoured, so this behaves like a real check that is cancelled
            // before it starts.
            cancellationToken.ThrowIfCancellationRequested();

            return Task.FromResult<DesktopUpdate?>(null);
        }

        /// <inheritdoc />
        public Task ApplyAsync(DesktopUpdate update, IProgress<int> progress, CancellationToken cancellationToken)
        {
            ArgumentNullException.ThrowIfNull(update);

            throw new InvalidOperationException(
                "The desktop app has no Feed of updates configured, so there is no "
                + $"update {update.Version} to apply.");
        }
    }
}
