using Sitecore.PackageManagementService.Abstractions.Packages;

namespace Sitecore.PackageManagementService.Web.Models
{
    /// <summary>
    /// The body that the API returns for a package.
    /// </summary>
    public class Package
    {
        public string PackageType { get; set; }

        public string ProductName { get; set; }

        public string Version { get; set; }

        public long Size { get; set; }

        public PackageMetaInfo MetaInfo { get; set; }
    }
}
