using Jalronor.Sdk.Application.Commands;
using BriroTor.Contracts.Topics;

namespace BriroTor.Application.Topics
{
    /// <summary>
    /// Undoes a reassignment still under way, restoring the listed partitions to their
    /// original replicas.
    /// </summary>
    /// <param name="Id">The connection the request concerns.</param>
    /// <param name="Topic">The topic being reassigned.</param>
    /// <param name="Partitions">The partitions to restore.</param>
    public sealed record CancelReassignment(
        Guid Id,
        string Topic,
        IReadOnlyList<int> Partitions) : ICommand<ReassignAnswer>;
}
