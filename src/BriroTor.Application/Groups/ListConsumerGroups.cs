using Jalronor.Sdk.Application.Queries;
using BriroTor.Contracts.Groups;

namespace BriroTor.Application.Groups;

/// <summary>What a caller asks of a cluster's consumer groups: the groups of the connection <c>Id</c>.</summary>
public sealed record ListConsumerGroups(Guid Id) : IQuery<ConsumerGroupsAnswer>;
