using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using FluentAssertions;
using NSubstitute;
using Sitecore.PackageManagementService.Abstractions.Configurations;
using Sitecore.PackageManagementService.Abstractions.IO;
using Sitecore.PackageManagementService.Abstractions.Versions;
using Sitecore.PackageManagementService.FileSystemProvider.Repositories;
using Xunit;

namespace Sitecore.PackageManagementService.IntegrationTests.FileSystemProvider
{
  /// <summary>
  /// Tests FileSystemRepository against a substituted IFileSystem, so every folder and file it can
  /// find is one registered in GetMockedFileSystem.
  /// </summary>
  public class FileSystemRepositoryTests
  {
    #region Generic data

    /// <summary>
    /// Both names are handed to the repository through the service wrapper and must match the file
    /// names given to CreateFakeFiles, or no package or meta file is found.
    /// </summary>
    private string _packageName => "update.update";
    private string _metaName => "update.json";

    /// <summary>
    /// These roots are never touched on disk; they only prefix the substituted paths, so any folder
    /// name works as long as both sides agree.
    /// </summary>
    private string _hotfixesRoot => @"C:\Temp\Packages\hotfixes";
    private string _updatesRoot => @"C:\Temp\Packages\updates";

    #endregion

    #region ctor method tests

    [Fact]
    public void ctor_ThrowsArgumentNullException_WhenFileSystemParameterIsNull()
    {
      Action createRepo = () =>
      {
        new FileSystemRepository(null, Substitute.For<ServiceWrapper>());
      };

      createRepo.Should().Throw<ArgumentNullException>();
    }

    #endregion

    #region Single GetStream method tests

    [Theory]
    [InlineData("platform", "9.0.1", "9.0.0.2")]
    [InlineData("FXM", "1.2.3", "1.2.3.2")]
    public async Task GetStreamHotfix(string productName, string sourceVersion, string packageVersion)
    {
      // ARRANGE
      await InitializeAndExecuteTest(async fileRepo =>
      {
        var normSourceVersion = SitecoreVersionInfo.Parse(sourceVersion);
        var normPackageVersion = PackageVersionInfo.Parse(packageVersion);

        var packageInfo = await fileRepo.GetHotfixAsync(productName, normSourceVersion, normPackageVersion).ConfigureAwait(false);

        // ACT
        using (var streamActual = await fileRepo.GetPackageStreamAsync(packageInfo).ConfigureAwait(false))
        {
          // ASSERT
          Assert.Equal(1024, streamActual.Length);
        }
      }).ConfigureAwait(false);
    }

    /// <summary>
    /// Update folders are shaped as source version, product, target version; "9.0.1"/"9.0.1"
    /// resolves to 9.0.1\platform\9.0.1, so a package for its own source version must also be
    /// found.
    /// </summary>
    [Theory]
    [InlineData("9.0.1", "9.0.1")]
    [InlineData("9.0.1", "9.0.2")]
    public async Task GetStreamUpdatePlatform(string sourceVersion, string packageVersion)
    {
      // ARRANGE
      await InitializeAndExecuteTest(async fileRepo =>
      {
        var normSourceVersion = SitecoreVersionInfo.Parse(sourceVersion);
        var normPackageVersion = SitecoreVersionInfo.Parse(packageVersion);

        var packageInfo = await fileRepo.GetUpdatePlatformAsync(normSourceVersion, normPackageVersion).ConfigureAwait(false);

        // ACT
        using (var streamActual = await fileRepo.GetPackageStreamAsync(packageInfo).ConfigureAwait(false))
        {
          // ASSERT
          Assert.Equal(1024, streamActual.Length);
        }
      }).ConfigureAwait(false);
    }

    #endregion

    /// <summary>
    /// Builds a fresh substituted file system and repository per test, so streams read by one test
    /// never leak into another.
    /// </summary>
    private async Task InitializeAndExecuteTest(Func<FileSystemRepository, Task> action)
    {
      var fsMocked = GetMockedFileSystem(out var createdStreams);

      // Repository settings come only from this substitute; a setting left unset returns
      // NSubstitute's default, which would send lookups to paths never registered.
      var serviceMocked = Substitute.For<ServiceWrapper>();
      serviceMocked.MetadataFileName.Returns(_metaName);
      serviceMocked.PackageFileName.Returns(_packageName);
      serviceMocked.HotfixesRoot.Returns(_hotfixesRoot);
      serviceMocked.UpdatesRoot.Returns(_updatesRoot);

      var fileRepo = new FileSystemRepository(fsMocked, serviceMocked);

      try
      {
        await action(fileRepo).ConfigureAwait(false);
      }
      finally // CleanUp
      {
        // Disposed in finally so the in-memory streams are released even when the assertion or the
        // lookup throws.
        if (createdStreams != null)
          foreach (var createdStream in createdStreams)
            createdStream.Dispose();

      }
    }

    /// <summary>
    /// Registers one package folder: Exists returns true, the folder lists exactly the package and
    /// meta file, and OpenRead on the package path returns a fresh stream. Returns both streams so
    /// the caller can dispose them.
    /// </summary>
    private Tuple<Stream, Stream> CreateFakeFiles(IFileSystem fs, string path, string packageName, string metaName, int size)
    {
      // DIRECTORY
      fs.Directory.Exists(path).Returns(true);

      // Package file
      var packageFullPath = Path.Combine(path, packageName);
      // Path.Combine must produce the same string the repository builds, since the substitute
      // matches OpenRead by exact argument.
      var metaFullPath = Path.Combine(path, metaName);

      var directoryInfo = Substitute.For<DirectoryInfoBase>();
      fs.DirectoryInfo.FromDirectoryName(path).Returns(directoryInfo);

      var packageFile = Substitute.For<FileInfoBase>();
      packageFile.Name.Returns(packageName);
      packageFile.FullName.Returns(packageFullPath);

      var packageFileStream = GenerateStreamFromString(MockData.GenerateRandomString(size));
      fs.File.OpenRead(packageFullPath).Returns(packageFileStream);

      // Meta file
      var metaFile = Substitute.For<FileInfoBase>();
      metaFile.Name.Returns(metaName);

      var metaFileStream = GenerateStreamFromString(MockData.GetFakeMetaInfoJson());

      // The meta file is read through OpenText, not by path, so only the FileInfoBase substitute
      // needs the reader.
      metaFile.OpenText().Returns(new StreamReader(metaFileStream));

      var predefinedFiles = new[] { packageFile, metaFile };
      directoryInfo.GetFiles().Returns(predefinedFiles);

      return new Tuple<Stream, Stream>(packageFileStream, metaFileStream);
    }

    /// <summary>
    /// The writer is flushed but not disposed, because disposing it would also close the stream the
    /// caller still needs. Position is rewound so readers start at byte 0.
    /// </summary>
    public static Stream GenerateStreamFromString(string s)
    {
      var stream = new MemoryStream();
      var writer = new StreamWriter(stream);
      writer.Write(s);
      writer.Flush();
      stream.Position = 0;
      return stream;
    }

    private IFileSystem GetMockedFileSystem(out ICollection<Stream> createdStreams)
    {
      var streamCreatedList = new List<Stream>();

      // Arrange
      var fsMocked = Substitute.For<IFileSystem>();
      fsMocked.Directory.Returns(Substitute.For<DirectoryBase>());
      // ForPartsOf keeps PathWrapper's real Combine, so the paths built here equal those the
      // repository builds through the same fs.Path.
      fsMocked.Path.Returns(Substitute.ForPartsOf<PathWrapper>());
      fsMocked.DirectoryInfo.Returns(Substitute.For<IDirectoryInfoFactory>());
      fsMocked.File.Returns(Substitute.For<FileBase>());

      // Hotfix layout: product\source version\hotfix version. Several versions sit beside each
      // other so a lookup has to pick the exact folder, not the first match.
      var res = CreateFakeFiles(fsMocked, fsMocked.Path.Combine(_hotfixesRoot, "platform", "9.0.0", "9.0.0.1"), _packageName, _metaName, 1024);
      streamCreatedList.AddRange(new[] { res.Item1, res.Item2 }); // Saving stream for future dispose
      res = CreateFakeFiles(fsMocked, fsMocked.Path.Combine(_hotfixesRoot, "platform", "9.0.0", "9.0.0.2"), _packageName, _metaName, 1024);
      streamCreatedList.AddRange(new[] { res.Item1, res.Item2 }); // Saving stream for future dispose
      res = CreateFakeFiles(fsMocked, fsMocked.Path.Combine(_hotfixesRoot, "platform", "9.0.1", "9.0.0.2"), _packageName, _metaName, 1024);
      streamCreatedList.AddRange(new[] { res.Item1, res.Item2 }); // Saving stream for future dispose
      res = CreateFakeFiles(fsMocked, fsMocked.Path.Combine(_hotfixesRoot, "platform", "9.0.1", "9.0.1.1"), _packageName, _metaName, 1024);
      streamCreatedList.AddRange(new[] { res.Item1, res.Item2 }); // Saving stream for future dispose
      res = CreateFakeFiles(fsMocked, fsMocked.Path.Combine(_hotfixesRoot, "FXM", "1.2.3", "1.2.3.1"), _packageName, _metaName, 1024);
      streamCreatedList.AddRange(new[] { res.Item1, res.Item2 }); // Saving stream for future dispose
      res = CreateFakeFiles(fsMocked, fsMocked.Path.Combine(_hotfixesRoot, "FXM", "1.2.3", "1.2.3.2"), _packageName, _metaName, 1024);
      streamCreatedList.AddRange(new[] { res.Item1, res.Item2 }); // Saving stream for future dispose

      // Update layout differs: source version\product\target version, with modules nested one
      // level deeper by module version, e.g. 9.0.0\FXM\1.2.3\1.2.4.
      res = CreateFakeFiles(fsMocked, fsMocked.Path.Combine(_updatesRoot, "9.0.0", "platform", "9.0.1"), _packageName, _metaName, 1024);
      streamCreatedList.AddRange(new[] { res.Item1, res.Item2 });
      res = CreateFakeFiles(fsMocked, fsMocked.Path.Combine(_updatesRoot, "9.0.0", "platform", "9.0.2"), _packageName, _metaName, 1024);
      streamCreatedList.AddRange(new[] { res.Item1, res.Item2 });
      res = CreateFakeFiles(fsMocked, fsMocked.Path.Combine(_updatesRoot, "9.0.0", "FXM", "1.2.3", "1.2.4"), _packageName, _metaName, 1024);
      streamCreatedList.AddRange(new[] { res.Item1, res.Item2 });
      res = CreateFakeFiles(fsMocked, fsMocked.Path.Combine(_updatesRoot, "9.0.0", "FXM", "1.2.3", "1.2.5"), _packageName, _metaName, 1024);
      streamCreatedList.AddRange(new[] { res.Item1, res.Item2 }); // Saving stream for future dispose
      res = CreateFakeFiles(fsMocked, fsMocked.Path.Combine(_updatesRoot, "9.0.0", "FXM", "1.2.4", "1.2.5"), _packageName, _metaName, 1024);
      streamCreatedList.AddRange(new[] { res.Item1, res.Item2 });
      res = CreateFakeFiles(fsMocked, fsMocked.Path.Combine(_updatesRoot, "9.0.1", "platform", "9.0.2"), _packageName, _metaName, 1024);
      streamCreatedList.AddRange(new[] { res.Item1, res.Item2 }); // Saving stream for future dispose
      res = CreateFakeFiles(fsMocked, fsMocked.Path.Combine(_updatesRoot, "9.0.1", "platform", "9.0.1"), _packageName, _metaName, 1024);
      streamCreatedList.AddRange(new[] { res.Item1, res.Item2 }); // Saving stream for future dispose
      res = CreateFakeFiles(fsMocked, fsMocked.Path.Combine(_updatesRoot, "9.0.1", "FXM", "1.2.5", "1.2.6"), _packageName, _metaName, 1024);
      streamCreatedList.AddRange(new[] { res.Item1, res.Item2 }); // Saving stream for future dispose
      res = CreateFakeFiles(fsMocked, fsMocked.Path.Combine(_updatesRoot, "9.0.1", "FXM", "1.2.5", "1.2.7"), _packageName, _metaName, 1024);
      streamCreatedList.AddRange(new[] { res.Item1, res.Item2 }); // Saving stream for future dispose
      res = CreateFakeFiles(fsMocked, fsMocked.Path.Combine(_updatesRoot, "9.0.1", "FXM", "1.2.6", "1.2.7"), _packageName, _metaName, 1024);
      streamCreatedList.AddRange(new[] { res.Item1, res.Item2 }); // Saving stream for future dispose

      // Assigned only after all folders are registered, so the caller gets every stream to
      // dispose.
      createdStreams = streamCreatedList;

      return fsMocked;
    }
  }
}
