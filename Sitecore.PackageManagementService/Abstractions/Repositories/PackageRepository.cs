using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Sitecore.PackageManagementService.Abstractions.Packages;
using Sitecore.PackageManagementService.Abstractions.Versions;

namespace Sitecore.PackageManagementService.Abstractions.Repositories
{
    /// <summary>
    /// A store of update and hotfix packages. A single lookup that finds nothing throws
    /// PackageDataCorruptedException; a listing that finds nothing is empty.
    /// </summary>
    public abstract class PackageRepository
    {
        public abstract Task<Stream> GetPackageStreamAsync(PackageInfo packageInfo);

        public abstract Task<PackageInfo> GetHotfixAsync(string productName, SitecoreVersionInfo sourceVersion, PackageVersionInfo packageVersion);

        public abstract Task<IEnumerable<PackageInfo>> GetHotfixesAsync(string productName, SitecoreVersionInfo sourceVersion);

        public abstract Task<IEnumerable<PackageInfo>> GetUpdatesPlatformAsync(string platformGroupName, SitecoreVersionInfo sourcePlatformVersion);

        /// <summary>
        /// Lists the updates of the "platform" group.
        /// </summary>
        public abstract Task<IEnumerable<PackageInfo>> GetUpdatesPlatformAsync(SitecoreVersionInfo sourcePlatformVersion);

        public abstract Task<PackageInfo> GetUpdatePlatformAsync(string platformGroupName, SitecoreVersionInfo sourcePlatformVersion, SitecoreVersionInfo packageVersion);

        /// <summary>
        /// Finds an update of the "platform" group.
        /// </summary>
        public abstract Task<PackageInfo> GetUpdatePlatformAsync(SitecoreVersionInfo sourcePlatformVersion, SitecoreVersionInfo packageVersion);

        public abstract Task<IEnumerable<PackageInfo>> GetUpdatesModuleAsync(string moduleName, SitecoreVersionInfo sourcePlatformVersion, SitecoreVersionInfo sourceModuleVersion);

        public abstract Task<PackageInfo> GetUpdateModuleAsync(string moduleName, SitecoreVersionInfo sourcePlatformVersion, SitecoreVersionInfo sourceModuleVersion, SitecoreVersionInfo packageVersion);
    }
}
