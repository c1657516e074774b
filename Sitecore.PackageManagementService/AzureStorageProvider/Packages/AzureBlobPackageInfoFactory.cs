/*
 * Builds an AzureBlobPackageInfo from the blobs listed under one package directory. It picks the
 * package file and the metadata file by the last segment of their names, takes the size from the
 * package blob, and downloads the metadata and deserializes it as JSON. A missing file becomes
 * PackageDataCorruptedException and unreadable metadata becomes MetadataBrokenException. The path
 * factory does the segment splitting, so its current delimiter decides how blob names are cut.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Sitecore.PackageManagementService.Abstractions.Configurations;
using Sitecore.PackageManagementService.Abstractions.Exceptions;
using Sitecore.PackageManagementService.Abstractions.Packages;
using Sitecore.PackageManagementService.Abstractions.Versions;
using Microsoft.WindowsAzure.Storage.Blob;
using Newtonsoft.Json;

namespace Sitecore.PackageManagementService.AzureStorageProvider.Packages
{
    public class AzureBlobPackageInfoFactory
    {
        private readonly ServiceWrapper _serviceWrapper;


        public AzureBlobPackageInfoFactory(ServiceWrapper serviceWrapper, AzureStoragePathFactory pathFactory)
        {
            if (pathFactory == null)
                throw new ArgumentNullException(nameof(pathFactory));

            if (serviceWrapper == null)
                throw new ArgumentNullException(nameof(serviceWrapper));

            _pathFactory = pathFactory;
            _serviceWrapper = serviceWrapper;
        }


        private readonly AzureStoragePathFactory _pathFactory;


        public virtual async Task<AzureBlobPackageInfo> GetPackageInfoAsync(
            IEnumerable<CloudBlockBlob> files,
            string packageType,
            string productName,
            string packageVersion
        )
        {
            // Materialized once so that the Any check and both First searches walk the same
            // snapshot instead of enumerating a lazy listing three times.
            var azureFiles = files as CloudBlockBlob[] ?? files.ToArray();
            if (!azureFiles.Any())
            {
                throw new PackageDataCorruptedException(FormattableString.Invariant($"{packageType} for {productName} {packageVersion} not found"));
            }

            CloudBlockBlob packageUpdateBlockBlob;

            try
            {
                // Matching is ordinal and case-sensitive against the configured file name, and
                // with the repository's flat listing a file in a nested folder matches too; First
                // throws InvalidOperationException when nothing matches, and that becomes the
                // not-found error.
                packageUpdateBlockBlob = azureFiles.First(f => _pathFactory.ExtractLastSegmentFromPrefix(f.Name).Equals(_serviceWrapper.PackageFileName, StringComparison.Ordinal));
            }
            catch (InvalidOperationException)
            {
                throw new PackageDataCorruptedException(FormattableString.Invariant($"{packageType} for {productName} {packageVersion} not found"));
            }

            CloudBlockBlob packageMetaBlockBlob;
            try
            {
                // Same lookup for the metadata file, with a message that names the metadata so the
                // two failures can be told apart.
                packageMetaBlockBlob = azureFiles.First(f => _pathFactory.ExtractLastSegmentFromPrefix(f.Name).Equals(_serviceWrapper.MetadataFileName, StringComparison.Ordinal));
            }
            catch (InvalidOperationException)
            {
                throw new PackageDataCorruptedException(FormattableString.Invariant($"Metadata for {packageType} for {productName} {packageVersion} not found"));
            }

            // Object initializer members run in order, so the metadata download finishes before
            // the object exists. Size is the Length already held on the listed package blob
            // reference. Exceptions from PackageVersionInfo.Parse are not caught here.
            return new AzureBlobPackageInfo
            {
                PackageUpdateBlobPrefix = packageUpdateBlockBlob.Name,
                PackageMetaBlobPrefix = packageMetaBlockBlob.Name,
                PackageType = packageType,
                ProductName = productName,
                Version = PackageVersionInfo.Parse(packageVersion),
                Size = packageUpdateBlockBlob.Properties.Length,
                MetaInfo = await GetMetaInfoAsync(packageMetaBlockBlob).ConfigureAwait(false),
            };
        }

        protected virtual async Task<PackageMetaInfo> GetMetaInfoAsync(CloudBlockBlob metaBlockBlob)
        {
            try
            {
                // The whole metadata blob is read into a string before deserialization; only the
                // two Json exception types are translated, so storage and IO errors reach the
                // caller unchanged.
                using (var metaDataStream = await metaBlockBlob.OpenReadAsync().ConfigureAwait(false))
                using (StreamReader sr = new StreamReader(metaDataStream))
                {
                    var metaContent = sr.ReadToEnd();

                    return JsonConvert.DeserializeObject<PackageMetaInfo>(metaContent);
                }
            }
            catch (JsonReaderException)
            {
                throw new MetadataBrokenException(FormattableString.Invariant($"Metadata file {metaBlockBlob.Name} isn't in JSON format"));
            }
            catch (JsonSerializationException)
            {
                throw new MetadataBrokenException(FormattableString.Invariant($"Metadata file {metaBlockBlob.Name} is broken"));
            }
        }
    }
}
