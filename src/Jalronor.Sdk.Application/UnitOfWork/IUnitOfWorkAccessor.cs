namespace Jalronor.Sdk.Application.UnitOfWork;

/// <summary>
/// Exposes the <b>ambient</b> unit of work for the current scope — the one
/// orchestration opened via <see cref="IUnitOfWorkOpener"/> at the outermost envelope. Read
/// from the reserved opener → write hop, so the persistence sibling's repositories reach
/// the same instance with no transitive resolver chain. This is one entity surfaced two
/// ways (the transaction boundary / the value edges reach for); there is no refresh method
/// and no second type.
/// </summary>
public interface IUnitOfWorkAccessor
{
    /// <summary>The unit of work bound by the factory for the current opener-owned
    /// scope.</summary>
    IUnitOfWork Current { get; }
}
