using Jalronor.Sdk.Application.Commands;
using BriroTor.Contracts.Groups;

namespace BriroTor.Application.Groups;

/// <summary>Deletes the consumer group <c>Group</c> of the connection <c>Id</c>.</summary>
public sealed record DeleteConsumerGroup(Guid Id, string Group) : ICommand<DeleteConsumerGroupAnswer>;
