using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using BriroTor.Domain.Connections;

namespace BriroTor.Infrastructure.Tunnels;

/// <summary>
/// The format TUI reads of known_hosts so that a key already trusted is
/// not asked for again. A host is written with its port when not 22.
/// A key trusted under a literal or hashed name, and one revoked under
/// either, are taken the same - as OpenSSH looks it up, because the
/// broker is dialled by name although its home may be known by another.
/// Negated patterns are observed; wildcards are matched.
/// </summary>
internal static class KnownHosts
{
    private const int ThePortOfSsh = SshTunnel.DefaultPort;
    private const string CertificateAuthority = "@cert-authority";
    private const string Revoked = "@revoked";

    /// <summary>The name a host is recorded under.</summary>
    public static string NameOf(string host, int port) =>
        port == ThePortOfSsh ? host : $"[{host}]:{port}";

    /// <summary>The fingerprint of a host key as SSH shows it.</summary>
    public static string FingerprintOf(byte[] key) =>
        "SHA256:" + Convert.ToBase64String(SHA256.HashData(key)).TrimEnd('=');

    /// <summary>A host key's algorithm, given within the key itself.</summary>
    public static string AlgorithmOf(byte[] key)
    {
        // Fewer than four bytes cannot hold the length prefix, so no algorithm is read and the
        // result is empty.
        if (key.Length < 4) return string.Empty;
        // The key opens with a big-endian 32-bit length and then that many ASCII bytes of the
        // algorithm's name.
        var length = BinaryPrimitives.ReadInt32BigEndian(key);
        return length >= 0 && length <= key.Length - 4
            ? Encoding.ASCII.GetString(key, 4, length)
            : string.Empty;
    }

    /// <summary>
    /// Returns Changed as soon as the presented key is revoked, Known when a record for this name
    /// holds the same key, Changed when this name only has other keys of the same algorithm, and
    /// Unknown otherwise.
    /// </summary>
    public static HostKeyVerdict Check(IEnumerable<string> lines, string host,
        int port, string algorithm, byte[] key)
    {
        var name = NameOf(host, port);
        var recorded = false;

        foreach (var line in lines)
        {
            var entry = Read(line);
            // Certificate authorities vouch for certificates, not for a plain host key, so their
            // records are left out.
            if (entry is null || entry.Marker == CertificateAuthority) continue;
            var same = entry.Algorithm == algorithm && entry.Key.AsSpan().SequenceEqual(key);

            // A revocation applies whatever host it names, so it is tested before any matching by
            // name.
            if (entry.Marker == Revoked)
            {
                if (same) return HostKeyVerdict.Changed;
                continue;
            }
            // A record with any other marker is skipped so that an unfamiliar marker never makes a
            // key Known.
            if (entry.Marker is not null || !Names(entry.Hosts, name)) continue;

            // A key record and a revocation record of the same key are two
            // records, and which the file has must not matter.
            if (same)
                return RevokedAnywhere(lines, algorithm, key)
                    ? HostKeyVerdict.Changed : HostKeyVerdict.Known;
            // Other algorithms do not count: a host may hold an RSA and an Ed25519 key together.
            recorded |= entry.Algorithm == algorithm;
        }

        // The same host with another key under this algorithm is an impostor.
        return recorded ? HostKeyVerdict.Changed : HostKeyVerdict.Unknown;
    }

    // A bare revocation names no host.
    private static bool RevokedAnywhere(IEnumerable<string> lines,
        string algorithm, byte[] key) =>
        lines.Select(Read).Any(entry => entry is not null
            && entry.Marker == Revoked && entry.Algorithm == algorithm
            && entry.Key.AsSpan().SequenceEqual(key));

    private static Entry? Read(string line)
    {
        // A null separator splits on any whitespace, so tabs and runs of spaces divide fields as
        // well.
        var fields = line.Trim().Split((char[]?)null,
            StringSplitOptions.RemoveEmptyEntries);
        if (fields.Length == 0 || fields[0].StartsWith('#')) return null;   // OpenSSH's comment

        string? marker = null;
        if (fields[0].StartsWith('@'))
        {
            marker = fields[0];
            fields = fields[1..];
        }
        // After the marker there must be hosts, algorithm and key; a trailing comment beyond them
        // is ignored.
        if (fields.Length < 3) return null;

        // Decoding without trusting the input's length.
        var bytes = new byte[fields[2].Length];
        // Base64 never decodes to more bytes than it has characters, so the buffer always fits,
        // and only the written part is kept.
        return Convert.TryFromBase64String(fields[2], bytes, out var decoded)
            ? new Entry(marker, fields[0], fields[1], bytes[..decoded])
            : null;
    }

    /// <summary>
    /// A hashed record names one host only, so it never goes through pattern matching.
    /// </summary>
    private static bool Names(string hosts, string name) =>
        hosts.StartsWith("|1|", StringComparison.Ordinal)
            ? HashedNames(hosts, name)
            : MatchesAny(hosts, name);

    private static bool HashedNames(string hosts, string name)
    {
        // "|1|salt|hash" splits into four parts, the first of them empty.
        var parts = hosts.Split('|');
        if (parts.Length != 4) return false;
        try
        {
            var salt = Convert.FromBase64String(parts[2]);
            var hash = Convert.FromBase64String(parts[3]);
            // The bracketed form from NameOf is what gets hashed, so a host on port 2222 only
            // matches a hash of "[host]:2222".
            var hashed = HMACSHA1.HashData(salt, Encoding.UTF8.GetBytes(name));
            return CryptographicOperations.FixedTimeEquals(hashed, hash);
        }
        catch (FormatException) { return false; }
    }

    /// <summary>OpenSSH's host patterns: wildcards, with '!' negating a match.</summary>
    private static bool MatchesAny(string patterns, string name)
    {
        var matched = false;
        foreach (var raw in patterns.Split(','))
        {
            var negated = raw.StartsWith('!');
            if (Matches(negated ? raw[1..] : raw, name))
            {
                // One matching negation rejects the whole record, even when an earlier pattern
                // matched.
                if (negated) return false;
                matched = true;
            }
        }
        return matched;
    }

    /// <summary>A pattern as OpenSSH reads it: <c>*</c> any run, <c>?</c> one character.</summary>
    private static bool Matches(string pattern, string name)
    {
        // The pattern is escaped before the wildcards are restored, so a dot in it matches only a
        // dot.
        var regex = "^" + Regex.Escape(pattern)
            .Replace(@"\*", ".*", StringComparison.Ordinal)
            .Replace(@"\?", ".", StringComparison.Ordinal) + "$";
        // A hostname holds at most 253 characters, so a match that runs
        // longer than any of them may is hostile, not merely slow.
        return Regex.IsMatch(name, regex, RegexOptions.IgnoreCase
            | RegexOptions.CultureInvariant, TimeSpan.FromSeconds(1));
    }

    private sealed record Entry(string? Marker, string Hosts, string Algorithm, byte[] Key);
}
