using Jalronor.Sdk.Application.Queries;
using BriroTor.Contracts.Messages;

namespace BriroTor.Application.Messages;

// One ordered reading of a connection's topic. Every argument is already in hand when this is sent: the topic was chosen from a listing, the start came from the controls, and a continuation token is a position this same connection handed back for this same topic and filter.
public sealed record ReadMessages(
    Guid Id,
    string Topic,
    int? Partition,
    ReadFrom From,
    string Value,
    int Limit = ReadLimits.Default,
    string? Continue = null) : IQuery<MessagesAnswer>;
