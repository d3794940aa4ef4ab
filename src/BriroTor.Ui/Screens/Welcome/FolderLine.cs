namespace BriroTor.Ui.Screens.Welcome;

/// <summary>A folder's row, which opens and closes the connections under it.</summary>
internal sealed record FolderLine : ListLine
{
    public required string Name { get; init; }

    /// <summary>How many connections the folder holds.</summary>
    public required int Count { get; init; }

    /// <summary>Whether the folder's connections are listed under it.</summary>
    public bool Expanded { get; init; }

    public override string OptionId => OptionOf(Name);

    public override string Key => OptionOf(Name);

    /// <summary>
    /// The option id of a folder's row. The name is escaped, so a folder named with spaces or
    /// quotes still makes one id.
    /// </summary>
    public static string OptionOf(string name) => "welcome-folder-" + Uri.EscapeDataString(name);
}
