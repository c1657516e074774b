/*
 * Hosts the OWIN Startup in memory and calls one hotfix URL with no version, version 2.0 and
 * version 3.0, checking that each api-version value reaches its own routes and an unknown one
 * finds none.
 */
using System.Net;
using System.Threading.Tasks;
using FluentAssertions;
using Microsoft.Owin.Testing;
using Sitecore.PackageManagementService.Web;
using Xunit;

namespace Sitecore.PackageManagementService.IntegrationTests.Controllers
{
  public class ApiVersionRoutingTests
  {
    [Fact]
    public async Task ApiVersionQueryValue_PicksTheRoutesOfThatVersion()
    {
      using (var server = TestServer.Create<Startup>())
      {
        // TestServer handles the request in process, so this host and port are never dialled.
        const string url = "http://localhost:60778/api/hotfixes/platforms/9.1.0";

        // V1 reads "platforms" as the platform; V2 reads it as a product name, which has none.
        (await server.HttpClient.GetStringAsync(url)).Should().Contain("9.1.0.1");
        (await server.HttpClient.GetStringAsync(url + "?api-version=2.0")).Should().Be("[]");
        (await server.HttpClient.GetAsync(url + "?api-version=3.0")).StatusCode.Should().Be(HttpStatusCode.NotFound);
      }
    }
  }
}
