using System;
using Jalronor.Sdk.Application.Commands;
using BriroTor.Contracts.Connections;

namespace BriroTor.Application.Connections;

/// <summary>
/// Turns one connection's favorite flag on or off.
/// </summary>
public sealed record SetConnectionFavorite(Guid Id, bool Favorite)
    : ICommand<OrganizeAnswer>;
