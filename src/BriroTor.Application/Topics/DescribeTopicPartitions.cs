using Jalronor.Sdk.Application.Queries;
using BriroTor.Contracts.Topics;

namespace BriroTor.Application.Topics;

/// <summary>实例列表里点开一个 topic：它的 partition 和它们的状态 —— leader、replicas、ISR、offset。</summary>
public sealed record DescribeTopicPartitions(Guid Id, string Topic) : IQuery<TopicPartitionsAnswer>;
