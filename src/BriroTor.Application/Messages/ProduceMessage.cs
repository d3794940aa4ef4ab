using Jalronor.Sdk.Application.Commands;
using BriroTor.Contracts.Messages;

namespace BriroTor.Application.Messages;

// Produce one message: the target connection's id and what is to be written.
public sealed record ProduceMessage(
    Guid Id,
    string Topic,
    int Partitions,
    int? Partition,
    string Key,
    string Value) : ICommand<ProduceMessageAnswer>;
