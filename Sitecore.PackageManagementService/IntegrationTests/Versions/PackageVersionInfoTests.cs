using FluentAssertions;
using Sitecore.PackageManagementService.Abstractions.Versions;
using Xunit;

namespace Sitecore.PackageManagementService.IntegrationTests.Versions
{
  public class PackageVersionInfoTests
  {
    [Fact]
    public void OrdersByNumbersAndGivesTheTextBack()
    {
      // "latest" picks the highest version, so 9.1.0.10 must come after 9.1.0.2.
      PackageVersionInfo.Parse("9.1.0.10").CompareTo(PackageVersionInfo.Parse("9.1.0.2")).Should().BePositive();
      // ToPackage sends Version.ToString() as the API's version, so the text must come back
      // exactly as it was parsed.
      PackageVersionInfo.Parse("9.1.0.2").ToString().Should().Be("9.1.0.2");
      SitecoreVersionInfo.Parse("9.1.1").ToString().Should().Be("9.1.1");
    }
  }
}
