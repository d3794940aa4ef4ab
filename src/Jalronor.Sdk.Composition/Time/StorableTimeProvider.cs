namespace Jalronor.Sdk.Composition.Time;

/// <summary>
/// The time of the system, told only to the precision a store keeps it in: whole microseconds.
/// </summary>
/// <remarks>
/// A time written and read back then equals the time that was told, so a value compared with what was stored of it
/// never differs by the ticks the store dropped.
/// </remarks>
public sealed class StorableTimeProvider : TimeProvider
{
    /// <summary>The time of the system, to whole microseconds.</summary>
    public static new StorableTimeProvider System { get; } = new();

    private StorableTimeProvider()
    {
    }

    /// <inheritdoc />
    public override DateTimeOffset GetUtcNow()
    {
        var now = TimeProvider.System.GetUtcNow();
        return now.AddTicks(-(now.Ticks % TimeSpan.TicksPerMicrosecond));
    }
}
