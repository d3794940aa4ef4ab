using Jalronor.Sdk.Domain;

namespace BriroTor.Domain.Connections;

/// <summary>
/// How the connection proves who it is to the brokers.
/// </summary>
public abstract record ClientIdentity
{
    /// <summary>No certificate at all.</summary>
    public static ClientIdentity None { get; } = new NoClientIdentity();

    public abstract ClientIdentityKind Kind { get; }

    public abstract bool HasPassword { get; }

    public abstract IReadOnlyList<string> Files { get; }

    /// <summary>
    /// Holds no fields, so any two instances compare equal; None shares one, with no password and
    /// an empty file list.
    /// </summary>
    private sealed record NoClientIdentity : ClientIdentity, IEquatable<NoClientIdentity>
    {
        public override ClientIdentityKind Kind => ClientIdentityKind.None;

        public override bool HasPassword => false;

        public override IReadOnlyList<string> Files => [];
    }
}
