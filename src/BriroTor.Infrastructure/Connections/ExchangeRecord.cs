namespace BriroTor.Infrastructure.Connections;

/// <summary>
/// The container of an exported connections file: what the file says about itself, and the
/// connections in the same shape <c>connections.json</c> keeps them. A file without a format is
/// taken as a copy of <c>connections.json</c> itself.
/// </summary>
internal sealed record ExchangeRecord
{
    /// <summary>The name that marks a file as this application's export.</summary>
    public string? Format { get; init; }

    /// <summary>The container's version; a reader refuses one newer than it knows.</summary>
    public int? Version { get; init; }

    public IReadOnlyList<ConnectionRecord>? Connections { get; init; }
}
