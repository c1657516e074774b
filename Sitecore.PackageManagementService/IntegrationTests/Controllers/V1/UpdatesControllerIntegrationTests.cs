/*
 * Exercises the version-1 update endpoints for platforms and modules through an in-memory OWIN
 * TestServer built from Startup, with URLs from the UpdatesRoute helper. As with hotfixes, latest
 * and single lookups give 404 on a miss while list lookups give 200 with an empty array. Success
 * cases deserialize the body into Package or IEnumerable<Package> and check Version against known
 * data. Module routes take the platform version first, then the module name and module version.
 * Each test creates and disposes its own server.
 */
namespace Sitecore.PackageManagementService.IntegrationTests.Controllers.V1
{
  using System.Collections.Generic;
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

  public class UpdatesControllerIntegrationTests
  {
    [Fact]
    public async Task GetLatestPlatformUpdate_PackageExist_ReturnsHttpStatus200()
    {
      using (var server = TestServer.Create<Startup>())
      {
        // From platform 9.1.0 the known updates include 9.1.1 (see the single lookup below) and
        // 9.1.2, and the latest lookup must return the highest, 9.1.2.
        string url = new UpdatesRoute().GetLatestPlatformUpdateUrl("9.1.0");

        var response = await server.HttpClient.GetAsync(url);
        var package = await response.Content.ReadAsAsync<Package>();

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Equal("9.1.2", package.Version);
      }
    }

    [Fact]
    public async Task GetLatestPlatformUpdate_PackageDoesNotExist_ReturnsHttpStatus404()
    {
      using (var server = TestServer.Create<Startup>())
      {
        // No updates exist from 11.1.0, so the route gives 404 and the test reads no body.
        var url = new UpdatesRoute().GetLatestPlatformUpdateUrl("11.1.0");

        var response = await server.HttpClient.GetAsync(url);

        Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
      }
    }

    [Fact]
    public async Task GetPlatformUpdates_PackagesExist_ReturnsHttpStatus200()
    {
      using (var server = TestServer.Create<Startup>())
      {
        string url = new UpdatesRoute().GetPlatformUpdatesUrl("9.1.0");

        var response = await server.HttpClient.GetAsync(url);
        // NotEmpty proves only that at least one update is listed, not which ones.
        IEnumerable<Package> package = await response.Content.ReadAsAsync<IEnumerable<Package>>();

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.NotEmpty(package);
      }
    }

    [Fact]
    public async Task GetPlatformUpdates_PackagesDoesNotExist_ReturnsHttpStatus200WithEmptyContent()
    {
      using (var server = TestServer.Create<Startup>())
      {
        // The same unknown 11.1.0 that gives 404 on the latest route gives 200 with an empty array
        // here.
        var url = new UpdatesRoute().GetPlatformUpdatesUrl("11.1.0");

        var response = await server.HttpClient.GetAsync(url);
        IEnumerable<Package> package = await response.Content.ReadAsAsync<IEnumerable<Package>>();

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Empty(package);
      }
    }

    [Fact]
    public async Task GetPlatformUpdate_PackagesExist_ReturnsHttpStatus200()
    {
      using (var server = TestServer.Create<Startup>())
      {
        // The first argument is the from-version and the second is the target, and Version in the
        // body must equal the target.
        var url = new UpdatesRoute().GetPlatformUpdateUrl("9.1.0", "9.1.1");

        var response = await server.HttpClient.GetAsync(url);
        var package = await response.Content.ReadAsAsync<Package>();

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Equal("9.1.1", package.Version);
      }
    }

    [Fact]
    public async Task GetPlatformUpdate_PackagesDoesNotExist_ReturnsHttpStatus404()
    {
      using (var server = TestServer.Create<Startup>())
      {
        // Both versions are unknown here, so the 404 does not show which one failed the lookup.
        var url = new UpdatesRoute().GetPlatformUpdateUrl("11.1.0", "11.1.1");

        var response = await server.HttpClient.GetAsync(url);

        Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
      }
    }

    [Fact]
    public async Task GetLatestModuleUpdate_PackageExist_ReturnsHttpStatus200()
    {
      using (var server = TestServer.Create<Startup>())
      {
        // Under platform 9.1.0, EXM 3.0.0 has updates 3.0.1 and 3.0.2, and the latest lookup must
        // return 3.0.2.
        var url = new UpdatesRoute().GetLatestModuleUpdateUrl("9.1.0", "EXM", "3.0.0");

        var response = await server.HttpClient.GetAsync(url);
        var package = await response.Content.ReadAsAsync<Package>();

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Equal("3.0.2", package.Version);
      }
    }

    [Fact]
    public async Task GetLatestModuleUpdate_PackageDoesNotExist_ReturnsHttpStatus404()
    {
      using (var server = TestServer.Create<Startup>())
      {
        // EXM 11.0.0 has no updates under platform 9.1.0.
        var url = new UpdatesRoute().GetLatestModuleUpdateUrl("9.1.0", "EXM", "11.0.0");

        var response = await server.HttpClient.GetAsync(url);

        Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
      }
    }

    [Fact]
    public async Task GetModuleUpdates_PackagesExist_ReturnsHttpStatus200()
    {
      using (var server = TestServer.Create<Startup>())
      {
        // Same parameters as the latest module update test, so the list must hold at least one
        // entry.
        var url = new UpdatesRoute().GetModuleUpdatesUrl("9.1.0", "EXM", "3.0.0");

        var response = await server.HttpClient.GetAsync(url);
        IEnumerable<Package> package = await response.Content.ReadAsAsync<IEnumerable<Package>>();

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.NotEmpty(package);
      }
    }

    [Fact]
    public async Task GetModuleUpdates_PackagesDoesNotExist_ReturnsHttpStatus200WithEmptyContent()
    {
      using (var server = TestServer.Create<Startup>())
      {
        // An unknown module version on the list route gives 200 with an empty array, not 404.
        var url = new UpdatesRoute().GetModuleUpdatesUrl("9.1.0", "EXM", "13.0.0");

        var response = await server.HttpClient.GetAsync(url);
        IEnumerable<Package> package = await response.Content.ReadAsAsync<IEnumerable<Package>>();

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Empty(package);
      }
    }

    [Fact]
    public async Task GetModuleUpdate_PackagesExist_ReturnsHttpStatus200()
    {
      using (var server = TestServer.Create<Startup>())
      {
        // Uses the same module arguments as the successful download test, and the returned Version
        // must equal the requested target 3.0.1.
        var url = new UpdatesRoute().GetModuleUpdateUrl("9.1.0", "EXM", "3.0.0", "3.0.1");

        var response = await server.HttpClient.GetAsync(url);
        var package = await response.Content.ReadAsAsync<Package>();

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Equal("3.0.1", package.Version);
      }
    }

    [Fact]
    public async Task GetModuleUpdate_PackagesDoesNotExist_ReturnsHttpStatus404()
    {
      using (var server = TestServer.Create<Startup>())
      {
        // Module version 3.0.0 has updates under 9.1.0 but target 3.0.15 is not one of them.
        var url = new UpdatesRoute().GetModuleUpdateUrl("9.1.0", "EXM", "3.0.0", "3.0.15");

        var response = await server.HttpClient.GetAsync(url);

        Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
      }
    }
  }
}
