using Jalronor.Sdk.Application.Queries;
using BriroTor.Contracts.Groups;

namespace BriroTor.Application.Groups;

/// <summary>What a caller asks of a consumer group: the group <c>Group</c> of the connection <c>Id</c>.</summary>
public sealed record DescribeConsumerGroup(Guid Id, string Group) : IQuery<ConsumerGroupAnswer>;
