/*
 * Checks the version-1 download endpoints end to end. Each test starts the web app's Startup in an
 * in-memory OWIN TestServer, builds a URL with the DownloadUpdateRoute helper, sends a GET through
 * the server's HttpClient and asserts only on the status code. Every test creates and disposes its
 * own server, so no state carries from one test to the next.
 */
namespace Sitecore.PackageManagementService.IntegrationTests.Controllers.V1
{
  using System.Net;
  using System.Net.Http;
  using System.Net.Http.Headers;
  using System.Threading.Tasks;

  using Xunit;

  using Microsoft.Owin.Testing;
  using Newtonsoft.Json;
  using static Sitecore.PackageManagementService.IntegrationTests.Helpers.RoutesBuildHelper.V1;
  using Sitecore.PackageManagementService.Web;
  using Sitecore.PackageManagementService.Web.Models;

  public class DownloadUpdateControllerIntegrationTests
  {
    [Fact]
    public async Task DownloadPlatformUpdate_PackagesExist_ReturnsHttpStatus200()
    {
      // The using block disposes the in-memory server when the test ends, even if an assertion
      // throws.
      using (var server = TestServer.Create<Startup>())
      {
        var url = new DownloadUpdateRoute().GetDownloadPlatformPackageUrl("9.1.0", "9.1.1");

        var response = await server.HttpClient.GetAsync(url);

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
      }
    }

    [Fact]
    public async Task DownloadPlatformUpdate_PackagesDoesNotExist_ReturnsHttpStatus404()
    {
      using (var server = TestServer.Create<Startup>())
      {
        // A target version outside the service's data must produce 404.
        var url = new DownloadUpdateRoute().GetDownloadPlatformPackageUrl("9.1.0", "13.1.1");

        var response = await server.HttpClient.GetAsync(url);

        Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
      }
    }

    [Fact]
    public async Task DownloadModuleUpdate_PackagesExist_ReturnsHttpStatus200()
    {
      using (var server = TestServer.Create<Startup>())
      {
        var url = new DownloadUpdateRoute().GetDownloadModulePackageUrl("9.1.0", "EXM", "3.0.0", "3.0.1");

        var response = await server.HttpClient.GetAsync(url);

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
      }
    }

    [Fact]
    public async Task DownloadModuleUpdate_PackagesDoesNotExist_ReturnsHttpStatus404()
    {
      using (var server = TestServer.Create<Startup>())
      {
        // The module, from-version and to-version are the same as in the 200 test above, and only
        // the platform version differs, so a 404 here shows the platform version takes part in the
        // lookup.
        var url = new DownloadUpdateRoute().GetDownloadModulePackageUrl("12.1.0", "EXM", "3.0.0", "3.0.1");

        var response = await server.HttpClient.GetAsync(url);

        Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
      }
    }
  }
}
