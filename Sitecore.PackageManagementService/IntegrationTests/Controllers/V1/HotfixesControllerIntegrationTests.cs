/*
 * Exercises the version-1 hotfix endpoints for platforms and modules through an in-memory OWIN
 * TestServer built from Startup, with URLs from the HotfixesRoute helper. Each endpoint family has
 * a latest lookup, a list lookup and a single lookup, and the tests pin down how each one answers
 * a miss: latest and single lookups give 404, while list lookups give 200 with an empty array.
 * Success cases deserialize the body into Package or IEnumerable<Package> with ReadAsAsync and
 * check the Version field against known data. Each test owns and disposes its own server.
 */
namespace Sitecore.PackageManagementService.IntegrationTests.Controllers.V1
{
  using System.Collections.Generic;
  using System.Net;
  using System.Net.Http;
  using System.Net.Http.Headers;
  using System.Threading.Tasks;

  using FluentAssertions;

  using Xunit;

  using Microsoft.Owin.Testing;
  using Newtonsoft.Json;
  using static Sitecore.PackageManagementService.IntegrationTests.Helpers.RoutesBuildHelper.V1;
  using Sitecore.PackageManagementService.Web;
  using Sitecore.PackageManagementService.Web.Models;

  public class HotfixesControllerIntegrationTests
  {
    [Fact]
    public async Task GetLatestPlatformHotfix_PackageExist_ReturnsHttpStatus200()
    {
      using (var server = TestServer.Create<Startup>())
      {
        var url = new HotfixesRoute().GetLatestPlatformHotfixUrl("9.1.0");

        var response = await server.HttpClient.GetAsync(url);
        var package = await response.Content.ReadAsAsync<Package>();

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Equal("9.1.0.2", package.Version);
      }
    }

    [Fact]
    public async Task GetLatestPlatformHotfix_PackageDoesNotExist_ReturnsHttpStatus404()
    {
      using (var server = TestServer.Create<Startup>())
      {
        // Platform 11.1.0 has no hotfixes, so the test checks only the 404 and reads no body.
        var url = new HotfixesRoute().GetLatestPlatformHotfixUrl("11.1.0");

        var response = await server.HttpClient.GetAsync(url);

        Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
      }
    }

    [Fact]
    public async Task GetPlatformHotfixes_PackagesExist_ReturnsHttpStatus200()
    {
      using (var server = TestServer.Create<Startup>())
      {
        var url = new HotfixesRoute().GetPlatformHotfixesUrl("9.1.0");

        var response = await server.HttpClient.GetAsync(url);
        // The body is read as a JSON array, and NotEmpty proves only that at least one hotfix came
        // back, not which versions.
        IEnumerable<Package> package = await response.Content.ReadAsAsync<IEnumerable<Package>>();

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.NotEmpty(package);
      }
    }

    [Fact]
    public async Task GetPlatformHotfixes_PackagesDoesNotExist_ReturnsHttpStatus200WithEmptyContent()
    {
      using (var server = TestServer.Create<Startup>())
      {
        // A missing platform on the list route is not an error: the test expects 200 and a body
        // that still parses as an empty array.
        var url = new HotfixesRoute().GetPlatformHotfixesUrl("15.1.0");

        var response = await server.HttpClient.GetAsync(url);
        IEnumerable<Package> package = await response.Content.ReadAsAsync<IEnumerable<Package>>();

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Empty(package);
      }
    }

    [Fact]
    public async Task GetPlatformHotfix_PackagesExist_ReturnsHttpStatus200()
    {
      using (var server = TestServer.Create<Startup>())
      {
        // The platform version and the exact hotfix version are separate route parts, and the
        // returned Version must echo the requested hotfix.
        var url = new HotfixesRoute().GetPlatformHotfixUrl("9.1.0", "9.1.0.1");

        var response = await server.HttpClient.GetAsync(url);
        var package = await response.Content.ReadAsAsync<Package>();

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Equal("9.1.0.1", package.Version);
      }
    }

    [Fact]
    public async Task GetPlatformHotfix_PackagesDoesNotExist_ReturnsHttpStatus404()
    {
      using (var server = TestServer.Create<Startup>())
      {
        var url = new HotfixesRoute().GetPlatformHotfixUrl("9.1.0", "13.1.0.1");

        var response = await server.HttpClient.GetAsync(url);

        Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
      }
    }

    [Fact]
    public async Task GetLatestModuleHotfix_PackageExist_ReturnsHttpStatus200()
    {
      using (var server = TestServer.Create<Startup>())
      {
        // Module hotfix routes take a module name and module version but no platform version,
        // unlike the module update and download routes.
        var url = new HotfixesRoute().GetLatestModuleHotfixUrl("EXM", "3.0.0");

        var response = await server.HttpClient.GetAsync(url);
        var package = await response.Content.ReadAsAsync<Package>();

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Equal("3.0.0.2", package.Version);
      }
    }

    [Fact]
    public async Task GetLatestModuleHotfix_PackageDoesNotExist_ReturnsHttpStatus404()
    {
      using (var server = TestServer.Create<Startup>())
      {
        // EXM 13.0.0 has no hotfixes, so this latest lookup gives 404, while the list lookup for
        // the same module gives an empty 200.
        var url = new HotfixesRoute().GetLatestModuleHotfixUrl("EXM", "13.0.0");

        var response = await server.HttpClient.GetAsync(url);

        Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
      }
    }

    [Fact]
    public async Task GetModuleHotfixes_PackagesExist_ReturnsHttpStatus200()
    {
      using (var server = TestServer.Create<Startup>())
      {
        var url = new HotfixesRoute().GetModuleHotfixesUrl("EXM", "3.0.0");

        var response = await server.HttpClient.GetAsync(url);
        IEnumerable<Package> package = await response.Content.ReadAsAsync<IEnumerable<Package>>();

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.NotEmpty(package);
      }
    }

    [Fact]
    public async Task GetModuleHotfixes_PackagesDoesNotExist_ReturnsHttpStatus200WithEmptyArray()
    {
      using (var server = TestServer.Create<Startup>())
      {
        // Same module and version as the latest-hotfix 404 test, showing that the list route
        // returns an empty array instead.
        var url = new HotfixesRoute().GetModuleHotfixesUrl("EXM", "13.0.0");

        var response = await server.HttpClient.GetAsync(url);
        IEnumerable<Package> package = await response.Content.ReadAsAsync<IEnumerable<Package>>();

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Empty(package);
      }
    }

    [Fact]
    public async Task GetModuleHotfix_PackagesExist_ReturnsHttpStatus200()
    {
      using (var server = TestServer.Create<Startup>())
      {
        var url = new HotfixesRoute().GetModuleHotfixUrl("EXM", "3.0.0", "3.0.0.2");

        var response = await server.HttpClient.GetAsync(url);
        var package = await response.Content.ReadAsAsync<Package>();

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Equal("3.0.0.2", package.Version);
      }
    }

    [Fact]
    public async Task GetModuleHotfix_PackagesDoesNotExist_ReturnsHttpStatus404()
    {
      using (var server = TestServer.Create<Startup>())
      {
        var url = new HotfixesRoute().GetModuleHotfixUrl("EXM", "3.0.0", "3.0.0.15");

        var response = await server.HttpClient.GetAsync(url);

        Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
      }
    }
  }
}
