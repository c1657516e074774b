using Sitecore.PackageManagementService.Abstractions.Versions;

namespace Sitecore.PackageManagementService.Abstractions.Packages
{
    public class PackageInfo
    {
        /// <summary>
        /// "update" or "hotfix".
        /// </summary>
        public string PackageType { get; set; }

        public string ProductName { get; set; }

        public PackageVersionInfo Version { get; set; }

        /// <summary>
        /// Size of the package file in bytes.
        /// </summary>
        public long Size { get; set; }

        public PackageMetaInfo MetaInfo { get; set; }
    }
}
