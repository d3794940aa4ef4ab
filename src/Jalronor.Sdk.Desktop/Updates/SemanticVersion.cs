namespace Jalronor.Sdk.Desktop.Updates
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    /// <summary>A semantic version of three numeric components and an optional pre-release, per the Semantic Versioning specification.</summary>
    /// <remarks>The build metadata after "<c>+</c>" is accepted and ignored. A pre-release is less than the version it precedes. Identifiers compare as numbers when both are numbers and as ordinal text otherwise.</remarks>
    internal sealed class SemanticVersion : IComparable<SemanticVersion>
    {
        private SemanticVersion(long major, long minor, long patch, IReadOnlyList<string> prerelease)
        {
            this.Major = major;
            this.Minor = minor;
            this.Patch = patch;
            this.Prerelease = prerelease;
        }

        /// <summary>The major version — the first numeric component.</summary>
        public long Major { get; }

        /// <summary>The minor version — the second numeric component.</summary>
        public long Minor { get; }

        /// <summary>The patch version — the third numeric component.</summary>
        public long Patch { get; }

        /// <summary>The dot-separated identifiers of the pre-release after the <c>-</c>, or none when there is no pre-release.</summary>
        public IReadOnlyList<string> Prerelease { get; }

        /// <summary>Parses <paramref name="text"/> as a semantic version, ignoring leading and trailing white space.</summary>
        /// <param name="text">The version text — for instance "<c>2.1.0</c>" or "<c>3.0.0-rc.1+build.7</c>".</param>
        /// <param name="version">The version parsed, or <c>null</c> when the text is not a version.</param>
        /// <returns><c>true</c> when the text is a version, <c>false</c> otherwise.</returns>
        public static bool TryParse(string? text, out SemanticVersion? version)
        {
            version = null;

            if (string.IsNullOrWhiteSpace(text))
            {
                return false;
            }

            // The text is trimmed first, so " 2.1.0 " parses the same as "2.1.0".
            string core = text.Trim();

            int plus = core.IndexOf('+', StringComparison.Ordinal);

            // Build metadata is split off before the pre-release, because the metadata may itself
            // hold a '-', as in "1.0.0+build-7", which must not start a pre-release.
            if (plus >= 0)
            {
                // Build identifiers may lead with zero, so "+007" is accepted, but each one must
                // be non-empty and made only of letters, digits and '-'.
                if (!AreIdentifiers(core[(plus + 1) ..], numericMayLeadWithZero: true))
                {
                    return false;
                }

                core = core[..plus];
            }

            IReadOnlyList<string> prerelease = Array.Empty<string>();
            // The first '-' starts the pre-release, so later dashes, as in "1.0.0-rc-1", stay
            // within its identifiers.
            int dash = core.IndexOf('-', StringComparison.Ordinal);

            if (dash >= 0)
            {
                string prereleaseText = core[(dash + 1) ..];

                // Numeric pre-release identifiers may not lead with zero: "-rc.01" is refused,
                // while "-rc.0" and "-0a" are accepted.
                if (!AreIdentifiers(prereleaseText, numericMayLeadWithZero: false))
                {
                    return false;
                }

                prerelease = prereleaseText.Split('.');
                core = core[..dash];
            }

            string[] parts = core.Split('.');

            if (parts.Length != 3
                || !TryNumber(parts[0], out long major)
                || !TryNumber(parts[1], out long minor)
                || !TryNumber(parts[2], out long patch))
            {
                return false;
            }

            version = new SemanticVersion(major, minor, patch, prerelease);

            return true;
        }

        /// <inheritdoc />
        public int CompareTo(SemanticVersion? other)
        {
            if (other == null)
            {
                return 1;
            }

            int order = this.Major.CompareTo(other.Major);
            order = order == 0 ? this.Minor.CompareTo(other.Minor) : order;
            order = order == 0 ? this.Patch.CompareTo(other.Patch) : order;

            if (order != 0)
            {
                return order;
            }

            // A prerelease is less than the version the absence of one names — 2.0.0-rc.1 precedes 2.0.0.
            if (this.Prerelease.Count == 0 || other.Prerelease.Count == 0)
            {
                // Equal cores with exactly one pre-release: the one without a pre-release is
                // greater, so 2.0.0-rc.1 is less than 2.0.0.
                return this.Prerelease.Count == 0
                    ? (other.Prerelease.Count == 0 ? 0 : 1)
                    : -1;
            }

            for (int i = 0; i < Math.Min(this.Prerelease.Count, other.Prerelease.Count); i++)
            {
                int comparison = CompareIdentifiers(this.Prerelease[i], other.Prerelease[i]);

                if (comparison != 0)
                {
                    return comparison;
                }
            }

            // The shorter of two otherwise equal pre-releases precedes the longer — 1.0.0-alpha precedes 1.0.0-alpha.1.
            return this.Prerelease.Count.CompareTo(other.Prerelease.Count);
        }

        private static int CompareIdentifiers(string left, string right)
        {
            // NumberStyles.None refuses signs and white space, so only plain digits count as a
            // number.
            bool leftNumber = long.TryParse(left, NumberStyles.None, CultureInfo.InvariantCulture, out long leftValue);
            bool rightNumber = long.TryParse(right, NumberStyles.None, CultureInfo.InvariantCulture, out long rightValue);

            // A numeric identifier always ranks below a textual one, so "rc.1" is less than
            // "rc.beta", and 2 is less than 10 as numbers though "10" sorts before "2" as text.
            return (leftNumber, rightNumber) switch
            {
                (true, true) => leftValue.CompareTo(rightValue),
                (true, false) => -1,
                (false, true) => 1,
                _ => string.CompareOrdinal(left, right),
            };
        }

        private static bool TryNumber(string text, out long number)
        {
            number = 0;

            // A leading zero is refused unless the component is "0", and digits too large for a
            // long make the parse fail rather than overflow.
            return text.Length > 0
                && (text.Length == 1 || text[0] != '0')
                && text.All(char.IsAsciiDigit)
                && long.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out number);
        }

        /// <summary>
        /// An empty identifier, as in "1.0.0-" or "1.0.0-rc..1", makes the whole text not a
        /// version.
        /// </summary>
        private static bool AreIdentifiers(string text, bool numericMayLeadWithZero)
        {
            return text.Split('.').All(
                identifier => identifier.Length > 0
                    && identifier.All(character => char.IsAsciiLetterOrDigit(character) || character == '-')
                    && (numericMayLeadWithZero
                        || !identifier.All(char.IsAsciiDigit)
                        || identifier.Length == 1
                        || identifier[0] != '0'));
        }
    }
}
