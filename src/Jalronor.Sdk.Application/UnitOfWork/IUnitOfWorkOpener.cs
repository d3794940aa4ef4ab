namespace Jalronor.Sdk.Application.UnitOfWork;

/// <summary>
/// Opens a <see cref="IUnitOfWork"/> for the next dispatch envelope and rebinds the ambient
/// accessor to it the same synchronous instant, keeping the opened-scope chain
/// (opener → outer-scope write handler → scope exit) and the returned value in lockstep.
/// Application-owned — the <i>factory</i> implements it (the factory owns opening;
/// orchestration holds none). Resolved as a dependency, never consumed directly.
/// </summary>
public interface IUnitOfWorkOpener
{
    /// <summary>Opens a fresh unit of work for the next envelope and binds it as the
    /// process-ambient current; the returned value is its owner's scope-exit.</summary>
    /// <returns>A unit of work that enlists persistence participants as queries run and
    /// commits them atomically on <see cref="IUnitOfWork.SaveChangesAsync"/>.</returns>
    IUnitOfWork Open();
}
