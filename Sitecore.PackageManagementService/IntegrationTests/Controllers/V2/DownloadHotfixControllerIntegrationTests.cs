using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Owin.Testing;
using static Sitecore.PackageManagementService.IntegrationTests.Helpers.RoutesBuildHelper.V2;
using Sitecore.PackageManagementService.Web;
using Xunit;

namespace Sitecore.PackageManagementService.IntegrationTests.Controllers.V2
{
  /// <summary>
  /// Runs the real Startup in memory, so results depend on the packages the configured store
  /// actually holds for these versions.
  /// </summary>
  public class DownloadHotfixControllerIntegrationTests
  {
    [Theory]
    [InlineData("Platform")]
    [InlineData("Management")]
    public async Task DownloadPlatformHotfixApiVersion2_PackagesExist_ReturnsHttpStatus200(string platformGroupName)
    {
      // Each test owns its server; the using block shuts it down even if an assertion fails.
      using (var server = TestServer.Create<Startup>())
      {
        var url = new DownloadHotfixRoute().GetDownloadPlatformPackageUrl(platformGroupName, "9.1.0", "9.1.0.1");
        var response = await server.HttpClient.GetAsync(url);
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
      }
    }

    [Theory]
    [InlineData("Platform")]
    [InlineData("Management")]
    public async Task DownloadPlatformHotfixApiVersion2_PackagesDoesNotExist_ReturnsHttpStatus404(string platformGroupName)
    {
      using (var server = TestServer.Create<Startup>())
      {
        var url = new DownloadHotfixRoute().GetDownloadPlatformPackageUrl(platformGroupName, "9.1.0", "25.1.0.1");
        var response = await server.HttpClient.GetAsync(url);
        Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
      }
    }

    [Fact]
    public async Task DownloadModuleHotfixApiVersion2_PackagesExist_ReturnsHttpStatus200()
    {
      using (var server = TestServer.Create<Startup>())
      {
        // Module hotfix route takes module name, module version, hotfix version.
        var url = new DownloadHotfixRoute().GetDownloadModulePackageUrl("EXM", "3.0.0", "3.0.0.1");
        var result = await server.HttpClient.GetAsync(url);
        var data = await result.Content.ReadAsStringAsync();

        Assert.Equal(HttpStatusCode.OK, result.StatusCode);
        Assert.True(data.Length > 0);
      }
    }

    [Fact]
    public async Task DownloadModuleHotfixApiVersion2_PackagesDoesNotExist_ReturnsHttpStatus404()
    {
      using (var server = TestServer.Create<Startup>())
      {
        var url = new DownloadHotfixRoute().GetDownloadModulePackageUrl("EXM", "3.0.0", "14.0.0.1");
        var result = await server.HttpClient.GetAsync(url);
        var data = await result.Content.ReadAsStringAsync();

        Assert.Equal(HttpStatusCode.NotFound, result.StatusCode);
        // A missing package must answer with an empty body, not an error payload.
        Assert.True(data.Length == 0);
      }
    }
  }
}
