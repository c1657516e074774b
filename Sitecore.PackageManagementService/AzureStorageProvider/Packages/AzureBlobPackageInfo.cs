/*
 * Package description for blob storage that also keeps the full blob names of the package file and
 * its metadata file.
 */
using Sitecore.PackageManagementService.Abstractions.Packages;

namespace Sitecore.PackageManagementService.AzureStorageProvider.Packages
{
    public class AzureBlobPackageInfo : PackageInfo
    {
        public string PackageUpdateBlobPrefix { get; set; }

        public string PackageMetaBlobPrefix { get; set; }
    }
}
