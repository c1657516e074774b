/*
 * Answers hotfix queries for a product and source version: the latest hotfix, all hotfixes, or one
 * hotfix by its version. Each action parses the route's version strings, calls the repository, and
 * turns its PackageInfo results into Package bodies through the PackageController helpers. The
 * latest and list actions start from the same GetHotfixesAsync listing, and latest keeps only the
 * highest version in it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Http;
using Sitecore.PackageManagementService.Abstractions.Repositories;
using Sitecore.PackageManagementService.Abstractions.Versions;
using Sitecore.PackageManagementService.Web.Models;
using Sitecore.PackageManagementService.Web.Routing;

namespace Sitecore.PackageManagementService.Web.Controllers
{
    /// <summary>
    /// Hotfixes of a product's version. V1 names the platform "platforms" and a module after
    /// "modules"; V2 takes any product name as it is.
    /// </summary>
    [RoutePrefix("api/hotfixes")]
    public class HotfixesController : PackageController
    {
        public HotfixesController(PackageRepository repository) : base(repository)
        {
        }


        /// <summary>
        /// Web API ranks a literal segment ahead of a parameter, so a path ending in "latest"
        /// reaches this action, not GetHotfix with packageVersion "latest".
        /// </summary>
        [ApiVersionRoute("platforms/{sourceVersion}/latest", "1.0")]
        [ApiVersionRoute("modules/{productName}/{sourceVersion}/latest", "1.0")]
        [ApiVersionRoute("{productName}/{sourceVersion}/latest", "2.0")]
        public Task<IHttpActionResult> GetLatestHotfix(string sourceVersion, string productName = "platform")
        {
            // LatestAsync answers 404 when the product and source version have no hotfixes.
            return LatestAsync(Repository.GetHotfixesAsync(productName, SitecoreVersionInfo.Parse(sourceVersion)));
        }

        [ApiVersionRoute("platforms/{sourceVersion}", "1.0")]
        [ApiVersionRoute("modules/{productName}/{sourceVersion}", "1.0")]
        [ApiVersionRoute("{productName}/{sourceVersion}", "2.0")]
        public Task<IEnumerable<Package>> GetHotfixes(string sourceVersion, string productName = "platform")
        {
            // An empty listing gives an empty list, where GetLatestHotfix answers 404 instead.
            return ListAsync(Repository.GetHotfixesAsync(productName, SitecoreVersionInfo.Parse(sourceVersion)));
        }

        [ApiVersionRoute("platforms/{sourceVersion}/{packageVersion}", "1.0")]
        [ApiVersionRoute("modules/{productName}/{sourceVersion}/{packageVersion}", "1.0")]
        [ApiVersionRoute("{productName}/{sourceVersion}/{packageVersion}", "2.0")]
        public async Task<Package> GetHotfix(string sourceVersion, string packageVersion, string productName = "platform")
        {
            // The global filter that Startup registers turns a PackageDataCorruptedException from
            // this lookup into a 404 with an empty body.
            return ToPackage(await Repository.GetHotfixAsync(productName, SitecoreVersionInfo.Parse(sourceVersion), PackageVersionInfo.Parse(packageVersion)).ConfigureAwait(false));
        }
    }
}
