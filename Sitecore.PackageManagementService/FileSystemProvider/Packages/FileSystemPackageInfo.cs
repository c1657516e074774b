using Sitecore.PackageManagementService.Abstractions.Packages;

namespace Sitecore.PackageManagementService.FileSystemProvider.Packages
{
    public class FileSystemPackageInfo : PackageInfo
    {
        /// <summary>
        /// Full path of the package file.
        /// </summary>
        public string PackageFilePath { get; set; }
    }
}
