using BriroTor.Contracts.Connections;
using BriroTor.Domain.Connections;

namespace BriroTor.Application.Connections;

/// <summary>One connection's share of a read, made ready to store.</summary>
/// <remarks>
/// <see cref="MissingFiles" /> names the key files the read could not reach; an empty list is the norm.
/// <see cref="Secrets" /> travel beside the record, so no credential is carried inside a
/// <see cref="ClusterConnection" />.
/// </remarks>
public sealed record ExchangedConnection
{
    /// <summary>Gets the connection to store.</summary>
    public required ClusterConnection Connection { get; init; }

    /// <summary>Gets the key files the read could not bring with it.</summary>
    public IReadOnlyList<string> MissingFiles { get; init; } = [];

    /// <summary>Gets the secrets the read carried, to be stored beside the record.</summary>
    public IReadOnlyDictionary<ConnectionSecret, string> Secrets { get; init; } =
        new Dictionary<ConnectionSecret, string>();

    /// <summary>Gets the warnings raised while readying.</summary>
    public IReadOnlyList<ImportWarning> Warnings { get; init; } = [];
}
