/*
 * Checks how AzureStoragePathFactory splits the configured roots into a container name and a
 * lower-cased prefix, joins path parts, and takes the last segment of a prefix. AssertionScope
 * gathers every failing check in the block into one report.
 */
using FluentAssertions;
using FluentAssertions.Execution;
using NSubstitute;
using Sitecore.PackageManagementService.Abstractions.Configurations;
using Sitecore.PackageManagementService.AzureStorageProvider;
using Xunit;

namespace Sitecore.PackageManagementService.IntegrationTests.AzureStorageProvider
{
  public class AzureStoragePathFactoryTests
  {
    [Fact]
    public void BuildsContainerNamesAndPrefixesFromTheRoots()
    {
      var serviceWrapper = Substitute.For<ServiceWrapper>();
      // Backslashes and forward slashes both count as separators here: "Updates" names the
      // container and "packages/v1" the prefix.
      serviceWrapper.UpdatesRoot.Returns(@"Updates\Packages/V1");
      serviceWrapper.HotfixesRoot.Returns("Hotfixes");
      var pathFactory = new AzureStoragePathFactory(serviceWrapper);

      using (new AssertionScope())
      {
        // The first segment names the container; the rest, lower-cased, is the virtual folder.
        pathFactory.GetUpdatesContainerName().Should().Be("updates");
        pathFactory.GetUpdatesVirtualStorageRoot().Should().Be("packages/v1");
        pathFactory.GetHotfixesContainerName().Should().Be("hotfixes");
        pathFactory.GetHotfixesVirtualStorageRoot().Should().BeEmpty();

        // The virtual folder goes first, blank parts are skipped and every part ends with the
        // delimiter.
        pathFactory.CreateUpdatesContainerPath("9.1.0", " ", "EXM").Should().Be("packages/v1/9.1.0/exm/");
        pathFactory.CreateHotfixesContainerPath("EXM", "3.0.0").Should().Be("exm/3.0.0/");

        // Mixed separators and a trailing delimiter still give the last non-empty segment, while a
        // blank prefix gives an empty result.
        pathFactory.ExtractLastSegmentFromPrefix(@"packages\exm/3.0.0/").Should().Be("3.0.0");
        pathFactory.ExtractLastSegmentFromPrefix(" ").Should().BeEmpty();
      }
    }
  }
}
