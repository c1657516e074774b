/*
 * Serves update and hotfix packages from Azure Blob Storage under the PackageRepository contract.
 * Each query turns its arguments into a lowercase directory prefix through
 * AzureStoragePathFactory, lists that directory in the updates or hotfixes container and passes
 * the blobs to AzureBlobPackageInfoFactory. Single-package queries read one version directory.
 * List queries treat each immediate subdirectory as one package whose version is the directory
 * name. The blob client and both containers are created on first use, and creating the client also
 * sets the path factory's delimiter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Sitecore.PackageManagementService.Abstractions.Configurations;
using Sitecore.PackageManagementService.Abstractions.Packages;
using Sitecore.PackageManagementService.Abstractions.Repositories;
using Sitecore.PackageManagementService.Abstractions.Versions;
using Sitecore.PackageManagementService.AzureStorageProvider.Packages;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;

namespace Sitecore.PackageManagementService.AzureStorageProvider.Repositories
{
    public class AzureBlobRepository : PackageRepository
    {
        /// <summary>
        /// Name passed to ConnectionStringFactory to look up the storage account connection string.
        /// </summary>
        public const string AzureStorageConnectionStringName = "AzureStorage";

        private readonly AzureBlobPackageInfoFactory _packageFactory;
        private readonly AzureStoragePathFactory _pathFactory;
        private readonly ConnectionStringFactory _connectionStringFactory;
        /// <summary>
        /// Created by the CloudBlobClient property on first access; the two container fields below
        /// are likewise filled on first access and reused afterwards.
        /// </summary>
        private CloudBlobClient _cloudBlobClient;
        private CloudBlobContainer _updatesCloudBlobContainer;
        private CloudBlobContainer _hotfixesCloudBlobContainer;


        public AzureBlobRepository(ConnectionStringFactory connectionStringFactory,
            AzureStoragePathFactory azureStoragePathFactory,
            AzureBlobPackageInfoFactory azureBlobPackageInfoFactory)
        {
            if (connectionStringFactory == null)
                throw new ArgumentNullException(nameof(connectionStringFactory));
            if (azureStoragePathFactory == null)
                throw new ArgumentNullException(nameof(azureStoragePathFactory));
            if (azureBlobPackageInfoFactory == null)
                throw new ArgumentNullException(nameof(azureBlobPackageInfoFactory));

            _pathFactory = azureStoragePathFactory;
            _packageFactory = azureBlobPackageInfoFactory;
            _connectionStringFactory = connectionStringFactory;
        }


        public CloudBlobClient CloudBlobClient
        {
            get
            {
                // The connection string is read and parsed only on first access; if
                // CloudStorageAccount.Parse throws, the field stays null and the next access tries
                // again.
                if (_cloudBlobClient == null)
                {
                    var azureConnectionString = _connectionStringFactory.GetConnectionString(AzureStorageConnectionStringName);
                    _cloudBlobClient = CloudStorageAccount.Parse(azureConnectionString).CreateCloudBlobClient();
                    // Copies the client's delimiter into the shared path factory so later path
                    // building and segment splitting use the same separator as the storage
                    // listings.
                    _pathFactory.StorageDefaultDelimiter = _cloudBlobClient.DefaultDelimiter;
                }
                return _cloudBlobClient;
            }
        }

        /// <summary>
        /// Container names come from the first segment of the configured roots;
        /// GetContainerReference only builds a local reference, so a missing container shows up
        /// when it is first listed or read.
        /// </summary>
        protected CloudBlobContainer UpdatesCloudBlobContainer => _updatesCloudBlobContainer ?? (_updatesCloudBlobContainer = CloudBlobClient.GetContainerReference(_pathFactory.GetUpdatesContainerName()));
        protected CloudBlobContainer HotfixesCloudBlobContainer => _hotfixesCloudBlobContainer ?? (_hotfixesCloudBlobContainer = CloudBlobClient.GetContainerReference(_pathFactory.GetHotfixesContainerName()));

        public override async Task<Stream> GetPackageStreamAsync(PackageInfo packageInfo)
        {
            if (packageInfo == null)
                throw new ArgumentNullException(nameof(packageInfo));

            // Direct cast: a PackageInfo that is not an AzureBlobPackageInfo throws
            // InvalidCastException here.
            var azurePackageInfo = (AzureBlobPackageInfo)packageInfo;

            // PackageType picks the container through GetContainer, so it must be "update" or
            // "hotfix" in any case; the stored full blob name is then looked up on the server.
            var blockBlobReference = await GetContainer(packageInfo.PackageType).GetBlobReferenceFromServerAsync(azurePackageInfo.PackageUpdateBlobPrefix).ConfigureAwait(false);
            var isFileExists = await blockBlobReference.ExistsAsync().ConfigureAwait(false);

            // The exception message is the property name, not the blob name.
            if (!isFileExists)
                throw new FileNotFoundException("PackageUpdateBlobPrefix");

            // The returned stream is open on the blob and belongs to the caller, who must dispose
            // it.
            return await blockBlobReference.OpenReadAsync().ConfigureAwait(false);
        }

        public override async Task<PackageInfo> GetHotfixAsync(string productName, SitecoreVersionInfo sourceVersion,
            PackageVersionInfo packageVersion)
        {
            if (string.IsNullOrWhiteSpace(productName))
                throw new ArgumentNullException(nameof(productName));
            if (sourceVersion == null)
                throw new ArgumentNullException(nameof(sourceVersion));
            if (packageVersion == null)
                throw new ArgumentNullException(nameof(packageVersion));

            // Prefix is virtualRoot/product/sourceVersion/packageVersion/, e.g. "sc", "Prod",
            // "9.0", "1.2" gives "sc/prod/9.0/1.2/". On a repository's first query this runs
            // before GetContainer creates the client, so it uses the delimiter the path factory
            // already holds.
            var hotfixPrefix = _pathFactory.CreateHotfixesContainerPath(productName, sourceVersion.ToString(), packageVersion.ToString());
            var directory = GetContainer("hotfix").GetDirectoryReference(hotfixPrefix);
            var packages = GetBlobsFromDirectory(directory);
            // The version passed on is the directory's last segment, which is the lowercased
            // packageVersion string rather than packageVersion itself.
            var lastSegmentOfPrefix = _pathFactory.ExtractLastSegmentFromPrefix(directory.Prefix);

            return await _packageFactory.GetPackageInfoAsync(packages, "hotfix", productName, lastSegmentOfPrefix);
        }

        public override async Task<IEnumerable<PackageInfo>> GetHotfixesAsync(string productName, SitecoreVersionInfo sourceVersion)
        {
            if (string.IsNullOrWhiteSpace(productName))
                throw new ArgumentNullException(nameof(productName));
            if (sourceVersion == null)
                throw new ArgumentNullException(nameof(sourceVersion));

            // Lists virtualRoot/product/sourceVersion/, where each subdirectory is one hotfix
            // version.
            var hotfixesPrefix = _pathFactory.CreateHotfixesContainerPath(productName, sourceVersion.ToString());
            var directory = GetContainer("hotfix").GetDirectoryReference(hotfixesPrefix);
            var directories = GetSubDirectories(directory);

            return await GetPackagesFromDirectoriesAsync(directories, "hotfix", productName).ConfigureAwait(false);
        }

        public override async Task<IEnumerable<PackageInfo>> GetUpdatesPlatformAsync(string platformGroupName, SitecoreVersionInfo sourcePlatformVersion)
        {
            if (string.IsNullOrWhiteSpace(platformGroupName))
                throw new ArgumentNullException(nameof(platformGroupName));
            if (sourcePlatformVersion == null)
                throw new ArgumentNullException(nameof(sourcePlatformVersion));

            // Platform updates live at virtualRoot/sourcePlatformVersion/group/, with one
            // subdirectory per target version; here the version comes before the name, unlike the
            // hotfix layout.
            var updatesPlatformPrefix = _pathFactory.CreateUpdatesContainerPath(sourcePlatformVersion.ToString(), platformGroupName);
            var directory = GetContainer("update").GetDirectoryReference(updatesPlatformPrefix);
            var directories = GetSubDirectories(directory);

            return await GetPackagesFromDirectoriesAsync(directories, "update", platformGroupName).ConfigureAwait(false);
        }

        public override async Task<PackageInfo> GetUpdateModuleAsync(string moduleName, SitecoreVersionInfo sourcePlatformVersion, SitecoreVersionInfo sourceModuleVersion,
            SitecoreVersionInfo packageVersion)
        {
            if (string.IsNullOrWhiteSpace(moduleName))
                throw new ArgumentNullException(nameof(moduleName));
            if (sourcePlatformVersion == null)
                throw new ArgumentNullException(nameof(sourcePlatformVersion));
            if (sourceModuleVersion == null)
                throw new ArgumentNullException(nameof(sourceModuleVersion));
            if (packageVersion == null)
                throw new ArgumentNullException(nameof(packageVersion));

            // Module updates sit one level deeper at
            // virtualRoot/platformVersion/module/moduleVersion/packageVersion/; here the version
            // passed on is packageVersion.ToString() rather than the directory name.
            var updatesModulePrefix = _pathFactory.CreateUpdatesContainerPath(sourcePlatformVersion.ToString(), moduleName, sourceModuleVersion.ToString(), packageVersion.ToString());
            var directory = GetContainer("update").GetDirectoryReference(updatesModulePrefix);
            var packages = GetBlobsFromDirectory(directory);

            return await _packageFactory.GetPackageInfoAsync(packages, "update", moduleName, packageVersion.ToString()).ConfigureAwait(false);
        }

        public override async Task<PackageInfo> GetUpdatePlatformAsync(SitecoreVersionInfo sourcePlatformVersion, SitecoreVersionInfo packageVersion)
        {
            // Shortcut for the "platform" group.
            return await GetUpdatePlatformAsync("platform", sourcePlatformVersion, packageVersion).ConfigureAwait(false);
        }

        public override async Task<PackageInfo> GetUpdatePlatformAsync(string platformGroupName, SitecoreVersionInfo sourcePlatformVersion, SitecoreVersionInfo packageVersion)
        {
            if (string.IsNullOrWhiteSpace(platformGroupName))
                throw new ArgumentNullException(nameof(platformGroupName));
            if (sourcePlatformVersion == null)
                throw new ArgumentNullException(nameof(sourcePlatformVersion));
            if (packageVersion == null)
                throw new ArgumentNullException(nameof(packageVersion));

            var updatesPlatformPrefix = _pathFactory.CreateUpdatesContainerPath(sourcePlatformVersion.ToString(), platformGroupName, packageVersion.ToString());
            var directory = GetContainer("update").GetDirectoryReference(updatesPlatformPrefix);
            var files = GetBlobsFromDirectory(directory);

            return await _packageFactory.GetPackageInfoAsync(files, "update", platformGroupName, packageVersion.ToString()).ConfigureAwait(false);
        }

        public override async Task<IEnumerable<PackageInfo>> GetUpdatesModuleAsync(string moduleName, SitecoreVersionInfo sourcePlatformVersion, SitecoreVersionInfo sourceModuleVersion)
        {
            if (string.IsNullOrWhiteSpace(moduleName))
                throw new ArgumentNullException(nameof(moduleName));
            if (sourcePlatformVersion == null)
                throw new ArgumentNullException(nameof(sourcePlatformVersion));
            if (sourceModuleVersion == null)
                throw new ArgumentNullException(nameof(sourceModuleVersion));

            var updatesModulePrefix = _pathFactory.CreateUpdatesContainerPath(sourcePlatformVersion.ToString(), moduleName, sourceModuleVersion.ToString());
            var directory = GetContainer("update").GetDirectoryReference(updatesModulePrefix);
            var directories = GetSubDirectories(directory);

            return await GetPackagesFromDirectoriesAsync(directories, "update", moduleName).ConfigureAwait(false);
        }

        public override async Task<IEnumerable<PackageInfo>> GetUpdatesPlatformAsync(SitecoreVersionInfo sourcePlatformVersion)
        {
            return await GetUpdatesPlatformAsync("platform", sourcePlatformVersion).ConfigureAwait(false);
        }

        protected virtual async Task<IEnumerable<PackageInfo>> GetPackagesFromDirectoriesAsync(IEnumerable<CloudBlobDirectory> directories, string packageType, string productName)
        {
            var packageInfos = new List<PackageInfo>();

            // Directories are handled one at a time, and a package that fails lookup or metadata
            // parsing stops the whole list with its exception.
            foreach (var directory in directories)
            {
                var files = GetBlobsFromDirectory(directory);
                var lastSegmentOfPrefix = _pathFactory.ExtractLastSegmentFromPrefix(directory.Prefix);

                packageInfos.Add(await _packageFactory.GetPackageInfoAsync(files, packageType, productName, lastSegmentOfPrefix).ConfigureAwait(false));
            }

            return packageInfos;
        }

        /// <summary>
        /// Maps a package type name, ignoring case, to its container; any other value throws
        /// FormatException with the parameter name as message, and a null type throws
        /// NullReferenceException.
        /// </summary>
        protected virtual CloudBlobContainer GetContainer(string packageType)
        {
            if (packageType.Equals("update", StringComparison.OrdinalIgnoreCase))
            {
                return UpdatesCloudBlobContainer;
            }

            if (packageType.Equals("hotfix", StringComparison.OrdinalIgnoreCase))
            {
                return HotfixesCloudBlobContainer;
            }

            throw new FormatException(nameof(packageType));
        }

        private IEnumerable<CloudBlockBlob> GetBlobsFromDirectory(CloudBlobDirectory dir)
        {
            // A flat listing returns every blob under the directory at any depth, lazily; the cast
            // throws InvalidCastException during enumeration if a blob there is not a block blob.
            return dir.ListBlobs(true).Cast<CloudBlockBlob>();
        }

        private IEnumerable<CloudBlobDirectory> GetSubDirectories(CloudBlobDirectory rootDirectory)
        {
            // A hierarchical listing returns only the items directly under the directory; the cast
            // requires that level to hold only subdirectories, and a blob placed directly there
            // throws InvalidCastException when enumerated.
            return rootDirectory.ListBlobs().Cast<CloudBlobDirectory>();
        }
    }
}
