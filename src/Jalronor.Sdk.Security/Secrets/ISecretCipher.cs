namespace Jalronor.Sdk.Security.Secrets;

/// <summary>
/// Protects a secret where somebody else holds the keys, so a row id alone cannot read the row.
/// </summary>
/// <remarks>
/// <para>
/// Kept deliberately abstract. Which algorithm, which keys where, which tenant's key for which row
/// are the consuming application's business.
/// </para>
/// <para>
/// What an implementation must hold: <c>Unprotect(Protect(value, d), d) == value</c> for the same
/// authenticated data; given anything <c>Protect</c> did not produce under the authenticated data
/// it is offered, it fails as tampering; and the same secret sealed twice under the same
/// authenticated data must differ, or a byte comparison is a leak of which secrets are equal.
/// </para>
/// </remarks>
public interface ISecretCipher
{
    /// <summary>
    /// Seals a secret.
    /// </summary>
    /// <param name="value">The secret to protect. Never null.</param>
    /// <param name="authenticatedData">
    /// Bytes the sealed value commits to without protecting them, which must be offered back
    /// exactly as given — for a secret on a row, which row it is on, so what was sealed cannot be
    /// replayed under another row's id.
    /// </param>
    /// <returns>The sealed secret.</returns>
    string Protect(string value, string authenticatedData);

    /// <summary>
    /// Reads what <see cref="Protect"/> sealed under the same authenticated data.
    /// </summary>
    /// <param name="sealedSecret">A value <see cref="Protect"/> produced. Never null.</param>
    /// <param name="authenticatedData">What it was sealed under.</param>
    /// <returns>The secret.</returns>
    string Unprotect(string sealedSecret, string authenticatedData);
}
