/*
 * A command record carrying one Name string, compared by value.
 */
using Jalronor.Sdk.Application.Commands;

namespace BriroTor.Application.Connections;

    public sealed record DissolveFolder(string Name) : ICommand;
