namespace Jalronor.Sdk.Security.Authorization;

/// <summary>
/// How much of something a <see cref="AccessGrant"/> allows.
/// </summary>
/// <remarks>
/// <para>
/// The levels are ordered: <see cref="Owner"/> allows everything <see cref="Write"/> allows, and
/// <see cref="Write"/> allows everything <see cref="Read"/> allows. A grant of a given level
/// allows that level and every level below it.
/// </para>
/// </remarks>
public enum AccessLevel
{
    /// <summary>
    ///   Read. Sees the thing, and does nothing that changes it.
    /// </summary>
    Read = 1,

    /// <summary>
    ///   Write. Everything <see cref="Read"/> allows, and changes the thing.
    /// </summary>
    Write = 2,

    /// <summary>
    ///   Owner. Everything <see cref="Write"/> allows, and decides who else gets in, which is
    ///   the rest.
    /// </summary>
    Owner = 3,
}
