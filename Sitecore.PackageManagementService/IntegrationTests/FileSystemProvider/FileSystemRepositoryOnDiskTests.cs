/*
 * Checks that FileSystemRepository, running over the real file system, rejects hotfix folders that
 * are incomplete or hold bad metadata. Each test instance gets its own random folder under the
 * system temp path and builds hotfix folders under it as root/EXM/3.0.0/version. It then points a
 * substituted ServiceWrapper at that root and at the expected file names, and asks the repository
 * for each version. xUnit creates a new instance for each test and calls Dispose after it, which
 * deletes the folder and everything in it.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using FluentAssertions;
using NSubstitute;
using Sitecore.PackageManagementService.Abstractions.Configurations;
using Sitecore.PackageManagementService.Abstractions.Exceptions;
using Sitecore.PackageManagementService.Abstractions.IO;
using Sitecore.PackageManagementService.Abstractions.Versions;
using Sitecore.PackageManagementService.FileSystemProvider.Repositories;
using Xunit;

namespace Sitecore.PackageManagementService.IntegrationTests.FileSystemProvider
{
  /// <summary>
  /// Runs FileSystemRepository over the real FileSystem in a temporary folder.
  /// </summary>
  public class FileSystemRepositoryOnDiskTests : IDisposable
  {
    private readonly IFileSystem _fileSystem = new FileSystem();
    /// <summary>
    /// Path.GetRandomFileName gives each test instance its own folder name, so test runs neither
    /// share nor see each other's files.
    /// </summary>
    private readonly string _hotfixesRoot = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

    public void Dispose()
    {
      Directory.Delete(_hotfixesRoot, true);
    }

    [Fact]
    public async Task GetHotfix_ThrowsWhenAFileIsMissingOrTheMetadataIsBroken()
    {
      // 3.0.0.1 has its package file under another name, 3.0.0.2 no metadata, 3.0.0.3 metadata
      // that isn't JSON.
      MockData.CreateFakeFiles(_fileSystem, HotfixPath("3.0.0.1"), "package.update", "metadata.json", 16);
      _fileSystem.Directory.CreateDirectory(HotfixPath("3.0.0.2"));
      MockData.CreateFakeUpdateFile(_fileSystem, HotfixPath("3.0.0.2"), "package.zip", 16);
      MockData.CreateFakeFiles(_fileSystem, HotfixPath("3.0.0.3"), "package.zip", "metadata.json", 16);
      _fileSystem.File.WriteAllText(Path.Combine(HotfixPath("3.0.0.3"), "metadata.json"), "not JSON");

      var serviceWrapper = Substitute.For<ServiceWrapper>();
      serviceWrapper.HotfixesRoot.Returns(_hotfixesRoot);
      serviceWrapper.PackageFileName.Returns("package.zip");
      serviceWrapper.MetadataFileName.Returns("metadata.json");
      var repository = new FileSystemRepository(_fileSystem, serviceWrapper);

      Func<string, Task> getHotfix = version => repository.GetHotfixAsync("EXM", SitecoreVersionInfo.Parse("3.0.0"), PackageVersionInfo.Parse(version));

      // A missing package or metadata file ends in PackageDataCorruptedException, while a metadata
      // file that is present but can't be parsed ends in MetadataBrokenException.
      await getHotfix.Awaiting(get => get("3.0.0.1")).Should().ThrowAsync<PackageDataCorruptedException>();
      await getHotfix.Awaiting(get => get("3.0.0.2")).Should().ThrowAsync<PackageDataCorruptedException>();
      await getHotfix.Awaiting(get => get("3.0.0.3")).Should().ThrowAsync<MetadataBrokenException>();
    }

    private string HotfixPath(string version)
    {
      return Path.Combine(_hotfixesRoot, "EXM", "3.0.0", version);
    }
  }
}
