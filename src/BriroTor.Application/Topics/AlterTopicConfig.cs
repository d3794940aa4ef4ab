using Jalronor.Sdk.Application.Commands;
using Jalronor.Sdk.Domain;
using BriroTor.Application.Clusters;
using BriroTor.Domain.Connections;
using BriroTor.Domain.Topics;
using Contract = BriroTor.Contracts.Topics.AlterTopicConfigAnswer;

namespace BriroTor.Application.Topics;

/// <summary>
///   Changes one of the topic's own configuration settings -- or resets it, which puts it back at
///   the broker default.
/// </summary>
public sealed record AlterTopicConfig ( Guid Id, string Topic, string Name, string Value, bool Reset )
   : ICommand<Contract>;
