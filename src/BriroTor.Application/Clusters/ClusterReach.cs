using System;

using Jalronor.Sdk.Domain;

using BriroTor.Domain.Clusters;

namespace BriroTor.Application.Clusters;

/// <summary>
/// What a described cluster brings back: either the overview, or the error that bars the view.
/// </summary>
public sealed record ClusterReach
{
    /// <summary>
    /// The constructor is private so a reach can only come from Reached or Refused; an overview is
    /// present exactly when Result succeeded, and a refusal always carries its error.
    /// </summary>
    private ClusterReach(ClusterOverview? overview, Result result)
    {
        Overview = overview;
        Result = result;
    }

    /// <summary>
    /// The overview the reach built; <see langword="null"/> when nothing was reached.
    /// </summary>
    public ClusterOverview? Overview { get; }

    /// <summary>
    /// Whether the reach succeeded; carries the refusal when it did not.
    /// </summary>
    public Result Result { get; }

    /// <summary>
    /// Creates the value a reach that described the cluster brings back.
    /// </summary>
    /// <param name="overview">
    /// The overview the described cluster came out in.
    /// </param>
    /// <returns>
    /// The successful reach carrying <paramref name="overview"/>.
    /// </returns>
    public static ClusterReach Reached(ClusterOverview overview)
    {
        // Guards that pairing: a successful reach with a null overview would send
        // DescribeClusterHandler down its refusal branch, reading the error of a result that
        // succeeded.
        ArgumentNullException.ThrowIfNull(overview);

        return new(overview, Result.Success());
    }

    /// <summary>
    /// Creates the value a reach that could not describe the cluster brings back.
    /// </summary>
    /// <param name="error">
    /// The error that bars the view.
    /// </param>
    /// <returns>
    /// The reach carrying <paramref name="error"/> in place of an overview.
    /// </returns>
    public static ClusterReach Refused(Error error)
        => new(overview: null, Result.Failure(error));
}
