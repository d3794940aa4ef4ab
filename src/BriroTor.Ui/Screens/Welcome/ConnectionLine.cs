using BriroTor.Contracts.Connections;

namespace BriroTor.Ui.Screens.Welcome;

/// <summary>A saved connection's row.</summary>
internal sealed record ConnectionLine : ListLine
{
    public required SavedConnectionSummary Connection { get; init; }

    public override string? OptionId => OptionOf(Connection.Id);

    public override string Key => OptionOf(Connection.Id);

    /// <summary>The option id of a connection's row, e.g. <c>welcome-connection-0f8f…</c>.</summary>
    public static string OptionOf(Guid id) => $"welcome-connection-{id:N}";
}
