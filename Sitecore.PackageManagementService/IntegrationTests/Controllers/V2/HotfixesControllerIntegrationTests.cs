/*
 * Integration tests for the V2 hotfix queries, each run against the full Startup pipeline hosted
 * in an in-memory OWIN TestServer and reached through its HttpClient. Platform and module hotfixes
 * are each tested through three query shapes: the latest hotfix for a version, the list of
 * hotfixes for a version, and one named hotfix. Platform tests are theories that run once with the
 * group name 'Platform' and once with 'Management', so every expectation below must hold for both
 * groups. Single-item queries answer 404 when nothing matches, while list queries answer 200 with
 * an empty JSON array.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using FluentAssertions;
using NSubstitute;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using static Sitecore.PackageManagementService.IntegrationTests.Helpers.RoutesBuildHelper.V2;
using Sitecore.PackageManagementService.Web;
using Sitecore.PackageManagementService.Web.Models;
using Microsoft.Owin.Testing;
using Xunit;

namespace Sitecore.PackageManagementService.IntegrationTests.Controllers.V2
{
    public class HotfixesControllerIntegrationTests
  {
    [Theory]
    [InlineData("Platform")]
    [InlineData("Management")]
    public async Task GetLatestPlatformHotfixApiVersion2_PackageExist_ReturnsHttpStatus200(string platformGroupName)
    {
      using (var server = TestServer.Create<Startup>())
      {
        // Arguments are the group name, then the base version. For '9.1.0', at least one hotfix
        // must be found in each group.
        var url = new HotfixesRoute().GetLatestPlatformHotfixUrl(platformGroupName, "9.1.0");

        var result = await server.HttpClient.GetAsync(url);

          var content = await result.Content.ReadAsStringAsync();

          Assert.Equal(HttpStatusCode.OK, result.StatusCode);
          // For a found hotfix the body only has to be non-empty. The package's fields are not
          // inspected here.
          Assert.True(content.Length > 0);
      }
    }

    [Theory]
    [InlineData("Platform")]
    [InlineData("Management")]
    public async Task GetLatestPlatformHotfixApiVersion2_PackageDoesNotExist_ReturnsHttpStatus404(string platformGroupName)
    {
      using (var server = TestServer.Create<Startup>())
      {
        var url = new HotfixesRoute().GetLatestPlatformHotfixUrl(platformGroupName, "11.1.0");

        var result = await server.HttpClient.GetAsync(url);

          var content = await result.Content.ReadAsStringAsync();

          Assert.Equal(HttpStatusCode.NotFound, result.StatusCode);
          // A missing latest hotfix must give a 404 whose body has zero length, so the controller
          // must not write an error payload for this case.
          Assert.True(content.Length == 0);
      }
    }

    [Theory]
    [InlineData("Platform")]
    [InlineData("Management")]
    public async Task GetPlatformHotfixesApiVersion2_PackagesExist_ReturnsHttpStatus200(string platformGroupName)
    {
      using (var server = TestServer.Create<Startup>())
      {
        var url = new HotfixesRoute().GetPlatformHotfixesUrl(platformGroupName, "9.1.0");
        
        var result = await server.HttpClient.GetAsync(url);

          var content = await result.Content.ReadAsStringAsync();

          Assert.Equal(HttpStatusCode.OK, result.StatusCode);
          Assert.True(content.Length > 0);
      }
    }

    [Theory]
    [InlineData("Platform")]
    [InlineData("Management")]
    public async Task GetPlatformHotfixesApiVersion2_PackagesDoesNotExist_ReturnsHttpStatus200WithEmptyContent(
      string platformGroupName)
    {
      using (var server = TestServer.Create<Startup>())
      {
        // For a list, an unknown version is not an error. The service still answers 200, and the
        // body is checked below.
        var url = new HotfixesRoute().GetPlatformHotfixesUrl(platformGroupName, "15.1.0");

        var result = await server.HttpClient.GetAsync(url);

          var content = await result.Content.ReadAsStringAsync();

          Assert.Equal(HttpStatusCode.OK, result.StatusCode);
          // The body must be exactly the two characters [] because the comparison is ordinal.
          // Added whitespace, or a null body, would fail it.
          Assert.True(content.Equals("[]", StringComparison.OrdinalIgnoreCase));
      }
    }

    [Theory]
    [InlineData("Platform")]
    [InlineData("Management")]
    public async Task GetPlatformHotfixApiVersion2_PackagesExist_ReturnsHttpStatus200(string platformGroupName)
    {
      using (var server = TestServer.Create<Startup>())
      {
        // The last argument names one hotfix of 9.1.0. The same pair is used by the V1 download
        // test, which expects a 200.
        var url = new HotfixesRoute().GetPlatformHotfixUrl(platformGroupName, "9.1.0", "9.1.0.1");

        var result = await server.HttpClient.GetAsync(url);

          var content = await result.Content.ReadAsStringAsync();

          Assert.Equal(HttpStatusCode.OK, result.StatusCode);
          Assert.True(content.Length > 0);
      }
    }

    [Theory]
    [InlineData("Platform")]
    [InlineData("Management")]
    public async Task GetPlatformHotfixApiVersion2_PackagesDoesNotExist_ReturnsHttpStatus404(string platformGroupName)
    {
      using (var server = TestServer.Create<Startup>())
      {
        var url = new HotfixesRoute().GetPlatformHotfixUrl(platformGroupName, "9.1.0", "13.1.0.1");

        var result = await server.HttpClient.GetAsync(url);

        Assert.Equal(HttpStatusCode.NotFound, result.StatusCode);
      }
    }

    [Fact]
    public async Task GetLatestModuleHotfixApiVersion2_PackageExist_ReturnsHttpStatus200()
    {
      using (var server = TestServer.Create<Startup>())
      {
        var url = new HotfixesRoute().GetLatestModuleHotfixUrl("EXM", "3.0.0");

        var result = await server.HttpClient.GetAsync(url);
        // ReadAsAsync deserializes the JSON body into a Package, so the response must be a single
        // object whose Version can bind.
        var content = await result.Content.ReadAsAsync<Package>();

        Assert.Equal(HttpStatusCode.OK, result.StatusCode);
        // The latest EXM 3.0.0 hotfix must be 3.0.0.2. Adding a newer hotfix for this module
        // version would change this expectation.
        Assert.Equal("3.0.0.2", content.Version);
      }
    }

    [Fact]
    public async Task GetLatestModuleHotfixApiVersion2_PackageDoesNotExist_ReturnsHttpStatus404()
    {
      using (var server = TestServer.Create<Startup>())
      {
        var url = new HotfixesRoute().GetLatestModuleHotfixUrl("EXM", "13.0.0");

        var result = await server.HttpClient.GetAsync(url);

        Assert.Equal(HttpStatusCode.NotFound, result.StatusCode);
      }
    }

    [Fact]
    public async Task GetModuleHotfixesApiVersion2_PackagesExist_ReturnsHttpStatus200()
    {
      using (var server = TestServer.Create<Startup>())
      {
        var url = new HotfixesRoute().GetModuleHotfixesUrl("EXM", "3.0.0");

        var result = await server.HttpClient.GetAsync(url);
        // Reading the body as a sequence of Package requires a JSON array, and NotEmpty then needs
        // at least one element.
        var content = await result.Content.ReadAsAsync<IEnumerable<Package>>();

        Assert.Equal(HttpStatusCode.OK, result.StatusCode);
        Assert.NotEmpty(content);
      }
    }

    [Fact]
    public async Task GetModuleHotfixesApiVersion2_PackagesDoesNotExist_ReturnsHttpStatus200WithEmptyArray()
    {
      using (var server = TestServer.Create<Startup>())
      {
        var url = new HotfixesRoute().GetModuleHotfixesUrl("EXM", "13.0.0");

        var result = await server.HttpClient.GetAsync(url);
        var content = await result.Content.ReadAsAsync<IEnumerable<Package>>();

        Assert.Equal(HttpStatusCode.OK, result.StatusCode);
        // An unknown module version gives an empty array with status 200 rather than a 404, the
        // same as the platform list query.
        Assert.Empty(content);
      }
    }

    [Fact]
    public async Task GetModuleHotfixApiVersion2_PackagesExist_ReturnsHttpStatus200()
    {
      using (var server = TestServer.Create<Startup>())
      {
        var url = new HotfixesRoute().GetModuleHotfixUrl("EXM", "3.0.0", "3.0.0.2");

        var result = await server.HttpClient.GetAsync(url);
        var content = await result.Content.ReadAsAsync<Package>();

        Assert.Equal(HttpStatusCode.OK, result.StatusCode);
        Assert.Equal("3.0.0.2", content.Version);
      }
    }

    [Fact]
    public async Task GetModuleHotfixApiVersion2_PackagesDoesNotExist_ReturnsHttpStatus404()
    {
      using (var server = TestServer.Create<Startup>())
      {
        var url = new HotfixesRoute().GetModuleHotfixUrl("EXM", "3.0.0", "3.0.0.15");

        var result = await server.HttpClient.GetAsync(url);

        Assert.Equal(HttpStatusCode.NotFound, result.StatusCode);
      }
    }
  }
}
