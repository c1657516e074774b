/*
 * Streams a hotfix's package file. The action parses the route's version strings and asks the
 * repository for the hotfix's PackageInfo. It then hands that unawaited task to DownloadAsync,
 * which fetches the stream and sends it as application/octet-stream.
 */
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using Sitecore.PackageManagementService.Abstractions.Repositories;
using Sitecore.PackageManagementService.Abstractions.Versions;
using Sitecore.PackageManagementService.Web.Routing;

namespace Sitecore.PackageManagementService.Web.Controllers
{
    /// <summary>
    /// The package file of a hotfix.
    /// </summary>
    [RoutePrefix("api/download/hotfixes")]
    public class DownloadHotfixController : PackageController
    {
        public DownloadHotfixController(PackageRepository repository) : base(repository)
        {
        }


        /// <summary>
        /// V1 has separate paths for the platform and for modules, while V2 has one path that takes
        /// the product name. The V1 platform path has no productName segment, so productName falls
        /// back to "platform".
        /// </summary>
        [ApiVersionRoute("platforms/{sourceVersion}/{packageVersion}", "1.0")]
        [ApiVersionRoute("modules/{productName}/{sourceVersion}/{packageVersion}", "1.0")]
        [ApiVersionRoute("{productName}/{sourceVersion}/{packageVersion}", "2.0")]
        public Task<HttpResponseMessage> GetHotfixPackage(string sourceVersion, string packageVersion, string productName = "platform")
        {
            return DownloadAsync(Repository.GetHotfixAsync(productName, SitecoreVersionInfo.Parse(sourceVersion), PackageVersionInfo.Parse(packageVersion)));
        }
    }
}
