using System;

namespace Sitecore.PackageManagementService.Abstractions.Versions
{
    /// <summary>
    /// A dotted version such as "9.1.0.2", ordered by its numbers, so 9.1.0.10 comes after 9.1.0.2.
    /// </summary>
    public class PackageVersionInfo : IComparable<PackageVersionInfo>
    {
        private readonly Version _version;


        protected PackageVersionInfo(Version version)
        {
            _version = version;
        }


        /// <summary>
        /// Throws FormatException, or ArgumentException, for text that isn't dotted numbers.
        /// </summary>
        public static PackageVersionInfo Parse(string version)
        {
            return new PackageVersionInfo(Version.Parse(version));
        }

        public int CompareTo(PackageVersionInfo other)
        {
            return other == null ? 1 : _version.CompareTo(other._version);
        }

        /// <summary>
        /// Gives back the parsed text, with as many parts as it had.
        /// </summary>
        public override string ToString()
        {
            return _version.ToString();
        }
    }
}
