/*
 * Declares a query for one message, named by topic, partition and offset, answered with a
 * MessageAnswer.
 */
using BriroTor.Contracts.Messages;
using Jalronor.Sdk.Application.Handlers;
using Jalronor.Sdk.Application.Queries;

namespace BriroTor.Application.Messages;

public sealed record GetMessage(Guid Id, string Topic, int Partition, long Offset) : IQuery<MessageAnswer>;
