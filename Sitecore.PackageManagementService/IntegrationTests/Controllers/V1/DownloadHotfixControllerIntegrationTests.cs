/*
 * Integration tests for the V1 hotfix download endpoints. Each test starts the real Startup
 * pipeline in an in-memory OWIN TestServer, builds a URL with the DownloadHotfixRoute helper,
 * sends a GET through the server's HttpClient and checks only the status code. Platform downloads
 * take a base version and a hotfix version, and module downloads put a module name before them.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using static Sitecore.PackageManagementService.IntegrationTests.Helpers.RoutesBuildHelper.V1;
using Sitecore.PackageManagementService.Web;
using Microsoft.Owin.Testing;
using Xunit;
using Xunit.Sdk;

namespace Sitecore.PackageManagementService.IntegrationTests.Controllers.V1
{
  public class DownloadHotfixControllerIntegrationTests
  {
    [Fact]
    public async Task DownloadPlatformHotfix_PackagesExist_ReturnsHttpStatus200()
    {
      // Each test creates its own server, so no state carries over between tests. Disposing it at
      // the end of the using block shuts the pipeline down.
      using (var server = TestServer.Create<Startup>())
      {
        var url = new DownloadHotfixRoute().GetDownloadPlatformPackageUrl("9.1.0", "9.1.0.1");

        var result = await server.HttpClient.GetAsync(url);

        Assert.Equal(HttpStatusCode.OK, result.StatusCode);
      }
    }

    [Fact]
    public async Task DownloadPlatformHotfix_PackagesDoesNotExist_ReturnsHttpStatus404()
    {
      using (var server = TestServer.Create<Startup>())
      {
        // This request goes through the hotfix download route with a version that is absent from
        // the data.
        var url = new DownloadHotfixRoute().GetDownloadPlatformPackageUrl("9.1.0", "13.1.0.1");

        var result = await server.HttpClient.GetAsync(url);

        Assert.Equal(HttpStatusCode.NotFound, result.StatusCode);
      }
    }

    [Fact]
    public async Task DownloadModuleHotfix_PackagesExist_ReturnsHttpStatus200()
    {
      using (var server = TestServer.Create<Startup>())
      {
        var url = new DownloadHotfixRoute().GetDownloadModulePackageUrl("EXM", "3.0.0", "3.0.0.1");

        var result = await server.HttpClient.GetAsync(url);

        Assert.Equal(HttpStatusCode.OK, result.StatusCode);
      }
    }

    [Fact]
    public async Task DownloadModuleHotfix_PackagesDoesNotExist_ReturnsHttpStatus404()
    {
      using (var server = TestServer.Create<Startup>())
      {
        // Only the last argument differs from the previous test, so the 404 here can only come
        // from there being no '3.0.1' hotfix for EXM 3.0.0.
        var url = new DownloadHotfixRoute().GetDownloadModulePackageUrl("EXM", "3.0.0", "3.0.1");

        var result = await server.HttpClient.GetAsync(url);

        Assert.Equal(HttpStatusCode.NotFound, result.StatusCode);
      }
    }
  }
}
