using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Owin.Testing;
using static Sitecore.PackageManagementService.IntegrationTests.Helpers.RoutesBuildHelper.V2;
using Sitecore.PackageManagementService.Web;
using Xunit;

namespace Sitecore.PackageManagementService.IntegrationTests.Controllers.V2
{
  public class DownloadUpdateControllerIntegrationTests
  {
    [Theory]
    [InlineData("Platform")]
    [InlineData("Management")]
    public async Task DownloadPlatformUpdateApiVersion2_PackagesExist_ReturnsHttpStatus200(string platformGroupName)
    {
      using (var server = TestServer.Create<Startup>())
      {
        // Update route argument order differs from hotfix: source platform version first, then
        // group, then target version.
        var url = new DownloadUpdateRoute().GetDownloadPlatformPackageUrl("9.1.0", platformGroupName, "9.1.1");
        var response = await server.HttpClient.GetAsync(url);
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
      }
    }

    [Theory]
    [InlineData("Platform")]
    [InlineData("Management")]
    public async Task DownloadPlatformUpdateApiVersion2_PackagesDoesNotExist_ReturnsHttpStatus404(string platformGroupName)
    {
      using (var server = TestServer.Create<Startup>())
      {
        // Target 13.1.1 is chosen to be absent, so the expected status is 404.
        var url = new DownloadUpdateRoute().GetDownloadPlatformPackageUrl("9.1.0", platformGroupName, "13.1.1");
        var response = await server.HttpClient.GetAsync(url);
        Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
      }
    }

    [Fact]
    public async Task DownloadModuleUpdateApiVersion2_PackagesExist_ReturnsHttpStatus200()
    {
      using (var server = TestServer.Create<Startup>())
      {
        // Module update route takes platform version, module, module source version, target
        // version.
        var url = new DownloadUpdateRoute().GetDownloadModulePackageUrl("9.1.0", "EXM", "3.0.0", "3.0.1");
        var result = await server.HttpClient.GetAsync(url);
        var data = await result.Content.ReadAsStringAsync();

        Assert.Equal(HttpStatusCode.OK, result.StatusCode);
        Assert.True(data.Length > 0);
      }
    }

    [Fact]
    public async Task DownloadModuleUpdateApiVersion2_PackagesDoesNotExist_ReturnsHttpStatus404()
    {
      using (var server = TestServer.Create<Startup>())
      {
        // Only the platform version changes from the success case, so 404 here shows the lookup is
        // scoped by platform version too.
        var url = new DownloadUpdateRoute().GetDownloadModulePackageUrl("12.1.0", "EXM", "3.0.0", "3.0.1");
        var result = await server.HttpClient.GetAsync(url);
        var data = await result.Content.ReadAsStringAsync();

        Assert.Equal(HttpStatusCode.NotFound, result.StatusCode);
        Assert.True(data.Length == 0);
      }
    }
  }
}
