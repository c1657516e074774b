/*
 * Integration tests that write blobs into a local Azurite "hotfixes" container and read them back
 * through an AzureBlobRepository built the way the service builds it. One test uploads two hotfix
 * versions, lists them, fetches one with its size, metadata and content, and asks for a missing
 * one; the other checks the errors for missing and broken metadata. Nothing deletes the blobs, so
 * a rerun overwrites the same names.
 */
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
    /// <summary>
    /// The development storage shortcut, which the Azure storage library maps to the local
    /// emulator's well-known endpoint and account.
    /// </summary>
    private const string AzuriteConnectionString = "UseDevelopmentStorage=true";

    [Fact]
    public async Task ReadsHotfixesUploadedToBlobStorage()
    {
      // Blob names are lower-case, as AzureStoragePathFactory builds them.
      foreach (var version in new[] { "3.0.0.1", "3.0.0.2" })
      {
        // The blob path is the virtual folder "packages", product "exm", source 3.0.0, then the
        // version, matching what the root "hotfixes/Packages" maps to as container and prefix.
        await UploadAsync($"packages/exm/3.0.0/{version}/package.zip", $"EXM {version} package");
        await UploadAsync($"packages/exm/3.0.0/{version}/metadata.json", $"{{\"Properties\":{{\"Description\":\"EXM {version}\"}}}}");
      }

      var repository = CreateRepository();
      var sourceVersion = SitecoreVersionInfo.Parse("3.0.0");

      var hotfixes = await repository.GetHotfixesAsync("EXM", sourceVersion);
      // BeEquivalentTo ignores order, so the test doesn't depend on the order the listing returns.
      hotfixes.Select(h => h.Version.ToString()).Should().BeEquivalentTo("3.0.0.1", "3.0.0.2");

      var hotfix = await repository.GetHotfixAsync("EXM", sourceVersion, PackageVersionInfo.Parse("3.0.0.2"));
      // Size is the blob's byte length; this ASCII text has one byte per character, so it equals
      // the string length, 19.
      hotfix.Size.Should().Be("EXM 3.0.0.2 package".Length);
      hotfix.MetaInfo.Properties["Description"].Should().Be("EXM 3.0.0.2");
      using (var reader = new StreamReader(await repository.GetPackageStreamAsync(hotfix)))
      {
        reader.ReadToEnd().Should().Be("EXM 3.0.0.2 package");
      }

      Func<Task> getMissingHotfix = () => repository.GetHotfixAsync("EXM", sourceVersion, PackageVersionInfo.Parse("3.0.0.9"));
      await getMissingHotfix.Should().ThrowAsync<PackageDataCorruptedException>();
    }

    [Fact]
    public async Task GetHotfix_ThrowsWhenTheMetadataIsMissingOrBroken()
    {
      await UploadAsync("packages/fxm/1.0.0/1.0.0.1/package.zip", "FXM package");
      await UploadAsync("packages/fxm/1.0.0/1.0.0.2/package.zip", "FXM package");
      await UploadAsync("packages/fxm/1.0.0/1.0.0.2/metadata.json", "not JSON");

      var repository = CreateRepository();
      Func<string, Task> getHotfix = version => repository.GetHotfixAsync("FXM", SitecoreVersionInfo.Parse("1.0.0"), PackageVersionInfo.Parse(version));

      // Missing metadata gives PackageDataCorruptedException and broken metadata
      // MetadataBrokenException, the same split the file-system repository makes.
      await getHotfix.Awaiting(get => get("1.0.0.1")).Should().ThrowAsync<PackageDataCorruptedException>();
      await getHotfix.Awaiting(get => get("1.0.0.2")).Should().ThrowAsync<MetadataBrokenException>();
    }

    private static async Task UploadAsync(string blobName, string content)
    {
      // Each upload parses the account again and creates the container if absent, so either test
      // can run first.
      var container = CloudStorageAccount.Parse(AzuriteConnectionString).CreateCloudBlobClient().GetContainerReference("hotfixes");
      await container.CreateIfNotExistsAsync();
      await container.GetBlockBlobReference(blobName).UploadTextAsync(content);
    }

    /// <summary>
    /// Made as Startup makes it, with settings that name the "hotfixes" container.
    /// </summary>
    private static AzureBlobRepository CreateRepository()
    {
      // Only the hotfix root and the two file names are given values here.
      var serviceWrapper = Substitute.For<ServiceWrapper>();
      serviceWrapper.HotfixesRoot.Returns("hotfixes/Packages");
      serviceWrapper.PackageFileName.Returns("package.zip");
      serviceWrapper.MetadataFileName.Returns("metadata.json");
      var connectionStringFactory = Substitute.For<ConnectionStringFactory>();
      // The repository asks for its connection string by this name, and the substitute answers
      // with the Azurite one.
      connectionStringFactory.GetConnectionString(AzureBlobRepository.AzureStorageConnectionStringName).Returns(AzuriteConnectionString);
      var pathFactory = new AzureStoragePathFactory(serviceWrapper);

      return new AzureBlobRepository(connectionStringFactory, pathFactory, new AzureBlobPackageInfoFactory(serviceWrapper, pathFactory));
    }
  }
}
