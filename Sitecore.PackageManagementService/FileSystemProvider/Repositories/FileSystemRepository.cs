/*
 * Answers package lookups from local folders: each public method checks its arguments, builds a
 * folder path from a configured root plus the product, group or module name and versions, then
 * hands it to GetPackageInfo for one package or GetPackageInfos for a listing. Both end in
 * CreatePackageInfo, which finds the package and metadata files in a folder, and GetMetaInfo,
 * which parses the metadata JSON. The returned FileSystemPackageInfo carries the package file's
 * full path, which GetPackageStreamAsync later opens. All disk access goes through IFileSystem and
 * all settings through ServiceWrapper, whose roots and file names are read again on each call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Sitecore.PackageManagementService.Abstractions.Configurations;
using Sitecore.PackageManagementService.Abstractions.Exceptions;
using Sitecore.PackageManagementService.Abstractions.IO;
using Sitecore.PackageManagementService.Abstractions.Packages;
using Sitecore.PackageManagementService.Abstractions.Repositories;
using Sitecore.PackageManagementService.Abstractions.Versions;
using Sitecore.PackageManagementService.FileSystemProvider.Packages;
using Newtonsoft.Json;

namespace Sitecore.PackageManagementService.FileSystemProvider.Repositories
{
    /// <summary>
    /// Reads packages from two folders, one for updates and one for hotfixes, laid out as the blob
    /// directories of AzureBlobRepository. Each package folder holds the package file and the
    /// metadata file under their configured names.
    /// </summary>
    public class FileSystemRepository : PackageRepository
    {
        private readonly IFileSystem _fileSystem;
        private readonly ServiceWrapper _serviceWrapper;


        /// <summary>
        /// Both dependencies are required; a null one fails here rather than on the first lookup.
        /// </summary>
        public FileSystemRepository(IFileSystem fileSystem, ServiceWrapper serviceWrapper)
        {
            if (fileSystem == null)
                throw new ArgumentNullException(nameof(fileSystem));
            if (serviceWrapper == null)
                throw new ArgumentNullException(nameof(serviceWrapper));

            _fileSystem = fileSystem;
            _serviceWrapper = serviceWrapper;
        }


        public override Task<Stream> GetPackageStreamAsync(PackageInfo packageInfo)
        {
            if (packageInfo == null)
                throw new ArgumentNullException(nameof(packageInfo));

            // Throws InvalidCastException unless the info came from this repository.
            var fileSystemPackageInfo = (FileSystemPackageInfo)packageInfo;

            // The stream is opened synchronously and wrapped in a completed task, and the caller
            // owns and must dispose it; a missing file throws from OpenRead when this method is
            // called, not when the task is awaited.
            return Task.FromResult(_fileSystem.File.OpenRead(fileSystemPackageInfo.PackageFilePath));
        }

        public override Task<PackageInfo> GetHotfixAsync(string productName, SitecoreVersionInfo sourceVersion,
            PackageVersionInfo packageVersion)
        {
            // Whitespace-only names are rejected too, still as ArgumentNullException.
            if (string.IsNullOrWhiteSpace(productName))
                throw new ArgumentNullException(nameof(productName));
            if (sourceVersion == null)
                throw new ArgumentNullException(nameof(sourceVersion));
            if (packageVersion == null)
                throw new ArgumentNullException(nameof(packageVersion));

            var hotfixPath = _fileSystem.Path.Combine(_serviceWrapper.HotfixesRoot, productName, sourceVersion.ToString(), packageVersion.ToString());

            // The version text serves both the not-found message and the parse into
            // PackageInfo.Version.
            return Task.FromResult(GetPackageInfo(hotfixPath, "hotfix", productName, packageVersion.ToString()));
        }

        public override Task<IEnumerable<PackageInfo>> GetHotfixesAsync(string productName, SitecoreVersionInfo sourceVersion)
        {
            if (string.IsNullOrWhiteSpace(productName))
                throw new ArgumentNullException(nameof(productName));
            if (sourceVersion == null)
                throw new ArgumentNullException(nameof(sourceVersion));

            // Lists the children of root/product/source; each child folder name becomes a package
            // version.
            var hotfixesPath = _fileSystem.Path.Combine(_serviceWrapper.HotfixesRoot, productName, sourceVersion.ToString());

            return Task.FromResult(GetPackageInfos(hotfixesPath, "hotfix", productName));
        }

        public override Task<IEnumerable<PackageInfo>> GetUpdatesPlatformAsync(string platformGroupName, SitecoreVersionInfo sourcePlatformVersion)
        {
            if (string.IsNullOrWhiteSpace(platformGroupName))
                throw new ArgumentNullException(nameof(platformGroupName));
            if (sourcePlatformVersion == null)
                throw new ArgumentNullException(nameof(sourcePlatformVersion));

            // Updates put the source platform version before the group, e.g. root/9.1.0/platform
            // for source 9.1.0 and the group "platform"; the group name fills ProductName of each
            // listed package.
            var updatesPlatformPath = _fileSystem.Path.Combine(_serviceWrapper.UpdatesRoot, sourcePlatformVersion.ToString(), platformGroupName);

            return Task.FromResult(GetPackageInfos(updatesPlatformPath, "update", platformGroupName));
        }

        public override Task<PackageInfo> GetUpdateModuleAsync(string moduleName, SitecoreVersionInfo sourcePlatformVersion, SitecoreVersionInfo sourceModuleVersion,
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

            // Module updates go one level deeper:
            // root/platformVersion/module/moduleVersion/packageVersion, e.g.
            // root/9.1.0/EXM/3.0.0/3.0.1.
            var updatesModulePath = _fileSystem.Path.Combine(_serviceWrapper.UpdatesRoot, sourcePlatformVersion.ToString(), moduleName, sourceModuleVersion.ToString(), packageVersion.ToString());

            return Task.FromResult(GetPackageInfo(updatesModulePath, "update", moduleName, packageVersion.ToString()));
        }

        public override Task<PackageInfo> GetUpdatePlatformAsync(SitecoreVersionInfo sourcePlatformVersion, SitecoreVersionInfo packageVersion)
        {
            // Argument checks happen in the overload it calls, so a null version still throws
            // ArgumentNullException from there.
            return GetUpdatePlatformAsync("platform", sourcePlatformVersion, packageVersion);
        }

        public override Task<PackageInfo> GetUpdatePlatformAsync(string platformGroupName, SitecoreVersionInfo sourcePlatformVersion, SitecoreVersionInfo packageVersion)
        {
            if (string.IsNullOrWhiteSpace(platformGroupName))
                throw new ArgumentNullException(nameof(platformGroupName));
            if (sourcePlatformVersion == null)
                throw new ArgumentNullException(nameof(sourcePlatformVersion));
            if (packageVersion == null)
                throw new ArgumentNullException(nameof(packageVersion));

            var updatesPlatformPath = _fileSystem.Path.Combine(_serviceWrapper.UpdatesRoot, sourcePlatformVersion.ToString(), platformGroupName, packageVersion.ToString());

            return Task.FromResult(GetPackageInfo(updatesPlatformPath, "update", platformGroupName, packageVersion.ToString()));
        }

        public override Task<IEnumerable<PackageInfo>> GetUpdatesModuleAsync(string moduleName, SitecoreVersionInfo sourcePlatformVersion, SitecoreVersionInfo sourceModuleVersion)
        {
            if (string.IsNullOrWhiteSpace(moduleName))
                throw new ArgumentNullException(nameof(moduleName));
            if (sourcePlatformVersion == null)
                throw new ArgumentNullException(nameof(sourcePlatformVersion));
            if (sourceModuleVersion == null)
                throw new ArgumentNullException(nameof(sourceModuleVersion));

            var updatesModulePath = _fileSystem.Path.Combine(_serviceWrapper.UpdatesRoot, sourcePlatformVersion.ToString(), moduleName, sourceModuleVersion.ToString());

            return Task.FromResult(GetPackageInfos(updatesModulePath, "update", moduleName));
        }

        public override Task<IEnumerable<PackageInfo>> GetUpdatesPlatformAsync(SitecoreVersionInfo sourcePlatformVersion)
        {
            return GetUpdatesPlatformAsync("platform", sourcePlatformVersion);
        }

        /// <summary>
        /// Each child folder is one package version; a missing folder lists nothing.
        /// </summary>
        protected virtual IEnumerable<PackageInfo> GetPackageInfos(string path, string packageType, string productName)
        {
            if (!_fileSystem.Directory.Exists(path))
            {
                return Enumerable.Empty<PackageInfo>();
            }

            // ToList runs CreatePackageInfo for every child at once, so one folder without its
            // files, with broken metadata or with a name that isn't dotted numbers fails the whole
            // listing, and that exception is thrown from the calling method before Task.FromResult
            // wraps anything.
            return _fileSystem.DirectoryInfo.FromDirectoryName(path).GetDirectories()
                .Select(directory => CreatePackageInfo(directory, packageType, productName, directory.Name))
                .ToList();
        }

        protected virtual PackageInfo GetPackageInfo(string path, string packageType, string productName, string packageVersion)
        {
            // Checked first so a missing package folder throws PackageDataCorruptedException
            // rather than the DirectoryNotFoundException that listing a missing folder through
            // System.IO would throw.
            if (!_fileSystem.Directory.Exists(path))
            {
                throw new PackageDataCorruptedException(FormattableString.Invariant($"{packageType} for {productName} {packageVersion} not found"));
            }

            return CreatePackageInfo(_fileSystem.DirectoryInfo.FromDirectoryName(path), packageType, productName, packageVersion);
        }

        protected virtual FileSystemPackageInfo CreatePackageInfo(DirectoryInfoBase directory, string packageType, string productName, string packageVersion)
        {
            // Files are listed once and searched twice, for the package file and then the metadata
            // file.
            var files = directory.GetFiles();

            // Names are compared ordinally, as the Azure factory compares blob names.
            var packageFile = files.FirstOrDefault(f => f.Name.Equals(_serviceWrapper.PackageFileName, StringComparison.Ordinal));
            // A folder without the package file gets the same message as a missing folder, so
            // callers see both cases alike.
            if (packageFile == null)
            {
                throw new PackageDataCorruptedException(FormattableString.Invariant($"{packageType} for {productName} {packageVersion} not found"));
            }

            // The metadata file is only looked for once the package file is found, so a folder
            // missing both reports the package file.
            var metaFile = files.FirstOrDefault(f => f.Name.Equals(_serviceWrapper.MetadataFileName, StringComparison.Ordinal));
            if (metaFile == null)
            {
                throw new PackageDataCorruptedException(FormattableString.Invariant($"Metadata for {packageType} for {productName} {packageVersion} not found"));
            }

            // PackageVersionInfo.Parse turns the version text into Version and throws for text
            // that isn't dotted numbers; the metadata is read last, so its errors come only after
            // both files were found.
            return new FileSystemPackageInfo
            {
                PackageFilePath = packageFile.FullName,
                PackageType = packageType,
                ProductName = productName,
                Version = PackageVersionInfo.Parse(packageVersion),
                Size = packageFile.Length,
                MetaInfo = GetMetaInfo(metaFile),
            };
        }

        protected virtual PackageMetaInfo GetMetaInfo(FileInfoBase metaFile)
        {
            try
            {
                // The whole file is read into one string before parsing; the using closes the
                // reader even when parsing throws.
                using (var reader = metaFile.OpenText())
                {
                    // Json.NET returns null for the JSON text null, so MetaInfo can end up null
                    // without an error.
                    return JsonConvert.DeserializeObject<PackageMetaInfo>(reader.ReadToEnd());
                }
            }
            catch (JsonReaderException)
            {
                // JsonReaderException means the text isn't valid JSON, while
                // JsonSerializationException means valid JSON whose shape doesn't fit
                // PackageMetaInfo, such as Properties given as an array; any other exception, such
                // as an I/O error, passes through unchanged.
                throw new MetadataBrokenException(FormattableString.Invariant($"Metadata file {metaFile.Name} isn't in JSON format"));
            }
            catch (JsonSerializationException)
            {
                throw new MetadataBrokenException(FormattableString.Invariant($"Metadata file {metaFile.Name} is broken"));
            }
        }
    }
}
