/*
 * Integration tests for the V2 update queries. Each one hosts the Startup pipeline in an in-memory
 * OWIN TestServer and sends GET requests built by the UpdatesRoute helper. Platform and module
 * updates each have a latest query, a list query and a single-item query; a single-item miss
 * returns 404, while a list miss returns 200 with an empty array. Platform tests run for both the
 * 'Platform' and 'Management' group names. Module update URLs take '9.1.0' as their first
 * argument, the same version the platform tests use, followed by the module name and module
 * version.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using static Sitecore.PackageManagementService.IntegrationTests.Helpers.RoutesBuildHelper.V2;
using Sitecore.PackageManagementService.Web;
using Sitecore.PackageManagementService.Web.Models;
using Microsoft.Owin.Testing;
using Xunit;

namespace Sitecore.PackageManagementService.IntegrationTests.Controllers.V2
{
  public class UpdatesControllerIntegrationTests
  {
    [Theory]
    [InlineData("Platform")]
    [InlineData("Management")]
    public async Task GetLatestPlatformUpdateApiVersion2_PackageExist_ReturnsHttpStatus200(string platformGroupName)
    {
      using (var server = TestServer.Create<Startup>())
      {
        var url = new UpdatesRoute().GetLatestPlatformUpdateUrl(platformGroupName, "9.1.0");

        var result = await server.HttpClient.GetAsync(url);
        // The body is deserialized into a single Package so its Version can be compared below.
        var content = await result.Content.ReadAsAsync<Package>();

        Assert.Equal(HttpStatusCode.OK, result.StatusCode);
        // The newest update for 9.1.0 must be 9.1.2 in both groups. Update versions in these tests
        // have three parts, while hotfix versions have four.
        Assert.Equal("9.1.2", content.Version);
      }
    }

    [Theory]
    [InlineData("Platform")]
    [InlineData("Management")]
    public async Task GetLatestPlatformUpdateApiVersion2_PackageDoesNotExist_ReturnsHttpStatus404(string platformGroupName)
    {
      using (var server = TestServer.Create<Startup>())
      {
        // '11.1.0' has no updates in either group, so the latest query answers 404 rather than
        // returning an empty result.
        var url = new UpdatesRoute().GetLatestPlatformUpdateUrl(platformGroupName, "11.1.0");

        var result = await server.HttpClient.GetAsync(url);

        Assert.Equal(HttpStatusCode.NotFound, result.StatusCode);
      }
    }

    [Theory]
    [InlineData("Platform")]
    [InlineData("Management")]
    public async Task GetPlatformUpdatesApiVersion2_PackagesExist_ReturnsHttpStatus200(string platformGroupName)
    {
      using (var server = TestServer.Create<Startup>())
      {
        var url = new UpdatesRoute().GetPlatformUpdatesUrl(platformGroupName, "9.1.0");

        var result = await server.HttpClient.GetAsync(url);
        var content = await result.Content.ReadAsAsync<IEnumerable<Package>>();

        Assert.Equal(HttpStatusCode.OK, result.StatusCode);
        Assert.NotEmpty(content);
      }
    }

    [Theory]
    [InlineData("Platform")]
    [InlineData("Management")]
    public async Task GetPlatformUpdatesApiVersion2_PackagesDoesNotExist_ReturnsHttpStatus200WithEmptyContent(string platformGroupName)
    {
      using (var server = TestServer.Create<Startup>())
      {
        // The same unknown version that gives a 404 for the latest update gives 200 here, with a
        // list that must be empty.
        var url = new UpdatesRoute().GetPlatformUpdatesUrl(platformGroupName, "11.1.0");

        var result = await server.HttpClient.GetAsync(url);
        var content = await result.Content.ReadAsAsync<IEnumerable<Package>>();

        Assert.Equal(HttpStatusCode.OK, result.StatusCode);
        Assert.Empty(content);
      }
    }

    [Theory]
    [InlineData("Platform")]
    [InlineData("Management")]
    public async Task GetPlatformUpdateApiVersion2_PackagesExist_ReturnsHttpStatus200(string platformGroupName)
    {
      using (var server = TestServer.Create<Startup>())
      {
        // 9.1.1 lies between the base 9.1.0 and the latest 9.1.2. Fetching it checks that an
        // update other than the latest can still be retrieved by version.
        var url = new UpdatesRoute().GetPlatformUpdateUrl(platformGroupName, "9.1.0", "9.1.1");

        var result = await server.HttpClient.GetAsync(url);
        var content = await result.Content.ReadAsAsync<Package>();

        Assert.Equal(HttpStatusCode.OK, result.StatusCode);
        Assert.Equal("9.1.1", content.Version);
      }
    }

    [Theory]
    [InlineData("Platform")]
    [InlineData("Management")]
    public async Task GetPlatformUpdateApiVersion2_PackagesDoesNotExist_ReturnsHttpStatus404(string platformGroupName)
    {
      using (var server = TestServer.Create<Startup>())
      {
        // Both the base version and the update version are unknown here, so the lookup fails
        // before any particular update is matched.
        var url = new UpdatesRoute().GetPlatformUpdateUrl(platformGroupName, "11.1.0", "11.1.1");

        var result = await server.HttpClient.GetAsync(url);

        Assert.Equal(HttpStatusCode.NotFound, result.StatusCode);
      }
    }

    [Fact]
    public async Task GetLatestModuleUpdateApiVersion2_PackageExist_ReturnsHttpStatus200()
    {
      using (var server = TestServer.Create<Startup>())
      {
        var url = new UpdatesRoute().GetLatestModuleUpdateUrl("9.1.0", "EXM", "3.0.0");

        var result = await server.HttpClient.GetAsync(url);
        var content = await result.Content.ReadAsAsync<Package>();

        Assert.Equal(HttpStatusCode.OK, result.StatusCode);
        // The latest EXM update for module version 3.0.0 with first argument 9.1.0 must be 3.0.2.
        Assert.Equal("3.0.2", content.Version);
      }
    }

    [Fact]
    public async Task GetLatestModuleUpdateApiVersion2_PackageDoesNotExist_ReturnsHttpStatus404()
    {
      using (var server = TestServer.Create<Startup>())
      {
        // Module version '11.0.0' has no EXM updates, so the latest query answers 404.
        var url = new UpdatesRoute().GetLatestModuleUpdateUrl("9.1.0", "EXM", "11.0.0");

        var result = await server.HttpClient.GetAsync(url);

        Assert.Equal(HttpStatusCode.NotFound, result.StatusCode);
      }
    }

    [Fact]
    public async Task GetModuleUpdatesApiVersion2_PackagesExist_ReturnsHttpStatus200()
    {
      using (var server = TestServer.Create<Startup>())
      {
        var url = new UpdatesRoute().GetModuleUpdatesUrl("9.1.0", "EXM", "3.0.0");

        var result = await server.HttpClient.GetAsync(url);
        var content = await result.Content.ReadAsStringAsync();

        Assert.Equal(HttpStatusCode.OK, result.StatusCode);
        // Only a non-empty body is required here, and the elements are not deserialized.
        Assert.True(content.Length > 0);
      }
    }

    [Fact]
    public async Task GetModuleUpdatesApiVersion2_PackagesDoesNotExist_ReturnsHttpStatus200WithEmptyContent()
    {
      using (var server = TestServer.Create<Startup>())
      {
        var url = new UpdatesRoute().GetModuleUpdatesUrl("9.1.0", "EXM", "13.0.0");

        var result = await server.HttpClient.GetAsync(url);
        var content = await result.Content.ReadAsStringAsync();

        Assert.Equal(HttpStatusCode.OK, result.StatusCode);
        // A miss must produce exactly the string [] with status 200. Because the comparison is
        // ordinal, any extra whitespace in the body would fail it.
        Assert.True(content.Equals("[]", StringComparison.OrdinalIgnoreCase));
      }
    }

    [Fact]
    public async Task GetModuleUpdateApiVersion2_PackagesExist_ReturnsHttpStatus200()
    {
      using (var server = TestServer.Create<Startup>())
      {
        // 3.0.1 is a non-latest EXM update for 3.0.0, one below the 3.0.2 the latest-update test
        // expects.
        var url = new UpdatesRoute().GetModuleUpdateUrl("9.1.0", "EXM", "3.0.0", "3.0.1");

        var result = await server.HttpClient.GetAsync(url);
        var content = await result.Content.ReadAsStringAsync();

        Assert.Equal(HttpStatusCode.OK, result.StatusCode);
        Assert.True(content.Length > 0);
      }
    }

    [Fact]
    public async Task GetModuleUpdateApiVersion2_PackagesDoesNotExist_ReturnsHttpStatus404()
    {
      using (var server = TestServer.Create<Startup>())
      {
        var url = new UpdatesRoute().GetModuleUpdateUrl("9.1.0", "EXM", "3.0.0", "3.0.15");

        var result = await server.HttpClient.GetAsync(url);
        var content = await result.Content.ReadAsStringAsync();

        Assert.Equal(HttpStatusCode.NotFound, result.StatusCode);
        // A missing module update must answer 404 with a zero-length body, the same as the missing
        // latest platform hotfix.
        Assert.True(content.Length == 0);
      }
    }
  }
}
