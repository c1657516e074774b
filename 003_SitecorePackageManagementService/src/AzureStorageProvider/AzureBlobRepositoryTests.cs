using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FluentAssertions;
using Microsoft.WindowsAzure.Storage;
using NSubstitute;
using Sitecore.PackageManagementService.Abstractions.Configurations;
using Sitecore.PackageManagementService.Abstractions.Exceptions;
using Sitecore.PackageManagementService.Abstractions.Versions;
using Sitecore.PackageManagementService.AzureStorageProvider;
using Sitecore.PackageManagementService.AzureStorageProvider.Packages;
using Sitecore.PackageManagementService.AzureStorageProvider.Repositories;
using Xunit;

namespace Sitecore.PackageManagementService.IntegrationTests.AzureStorageProvider
{
  /// <summary>
  /// Runs against the Azurite blob service that test.sh starts on this machine.
  /// </summary>
  public class AzureBlobRepositoryTests
  {
    private const string AzuriteConnectionString = "UseDevelopmentStorage=true";

    [Fact]
    public async Task ReadsHotfixesUploadedToBlobStorage()
    {
      // Blob names are lower-case, as AzureStoragePathFactory builds them.
      var container = CloudStorageAccount.Parse(AzuriteConnectionString).CreateCloudBlobClient().GetContainerReference("hotfixes");
      await container.CreateIfNotExistsAsync();
      foreach (var version in new[] { "3.0.0.1", "3.0.0.2" })
      {
        await container.GetBlockBlobReference($"packages/exm/3.0.0/{version}/package.zip").UploadTextAsync($"EXM {version} package");
        await container.GetBlockBlobReference($"packages/exm/3.0.0/{version}/metadata.json").UploadTextAsync($"{{\"Properties\":{{\"Description\":\"EXM {version}\"}}}}");
      }

      var serviceWrapper = Substitute.For<ServiceWrapper>();
      serviceWrapper.HotfixesRoot.Returns("hotfixes/Packages");
      serviceWrapper.PackageFileName.Returns("package.zip");
      serviceWrapper.MetadataFileName.Returns("metadata.json");
      var connectionStringFactory = Substitute.For<ConnectionStringFactory>();
      connectionStringFactory.GetConnectionString(AzureBlobRepository.AzureStorageConnectionStringName).Returns(AzuriteConnectionString);
      var pathFactory = new AzureStoragePathFactory(serviceWrapper);
      var repository = new AzureBlobRepository(connectionStringFactory, pathFactory, new AzureBlobPackageInfoFactory(serviceWrapper, pathFactory));
      var sourceVersion = SitecoreVersionInfo.Parse("3.0.0");

      var hotfixes = await repository.GetHotfixesAsync("EXM", sourceVersion);
      hotfixes.Select(h => h.Version.ToString()).Should().BeEquivalentTo("3.0.0.1", "3.0.0.2");

      var hotfix = await repository.GetHotfixAsync("EXM", sourceVersion, PackageVersionInfo.Parse("3.0.0.2"));
      hotfix.Size.Should().Be("EXM 3.0.0.2 package".Length);
      hotfix.MetaInfo.Properties["Description"].Should().Be("EXM 3.0.0.2");
      using (var reader = new StreamReader(await repository.GetPackageStreamAsync(hotfix)))
      {
        reader.ReadToEnd().Should().Be("EXM 3.0.0.2 package");
      }

      Func<Task> getMissingHotfix = () => repository.GetHotfixAsync("EXM", sourceVersion, PackageVersionInfo.Parse("3.0.0.9"));
      await getMissingHotfix.Should().ThrowAsync<PackageDataCorruptedException>();
    }
  }
}
