/*
 * Answers update queries from a platform version, for a platform group or for a module: the latest
 * update, all updates, or one update by its version. Platform actions are routed by api-version,
 * while module actions use plain routes that answer under any api-version. Each action parses the
 * route strings into SitecoreVersionInfo, calls the repository, and hands the result to the
 * PackageController helpers. The latest actions pick the highest version from the same listing
 * that the list actions return.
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
    /// Updates from a platform version. V1 names the platform group "platforms"; V2 takes the group
    /// name as it is. Module routes are the same in both versions.
    /// </summary>
    [RoutePrefix("api/updates")]
    public class UpdatesController : PackageController
    {
        public UpdatesController(PackageRepository repository) : base(repository)
        {
        }


        /// <summary>
        /// Under V1 the literal "platforms" stands where V2 has the group name, so V1 requests
        /// always use the default group "platform".
        /// </summary>
        [ApiVersionRoute("{platformVersion}/platforms/latest", "1.0")]
        [ApiVersionRoute("{platformVersion}/{platformGroupName}/latest", "2.0")]
        public Task<IHttpActionResult> GetLatestPlatformUpdate(string platformVersion, string platformGroupName = "platform")
        {
            // LatestAsync answers 404 when the group has no updates from this platform version.
            return LatestAsync(Repository.GetUpdatesPlatformAsync(platformGroupName, SitecoreVersionInfo.Parse(platformVersion)));
        }

        [ApiVersionRoute("{platformVersion}/platforms", "1.0")]
        [ApiVersionRoute("{platformVersion}/{platformGroupName}", "2.0")]
        public Task<IEnumerable<Package>> GetPlatformUpdates(string platformVersion, string platformGroupName = "platform")
        {
            return ListAsync(Repository.GetUpdatesPlatformAsync(platformGroupName, SitecoreVersionInfo.Parse(platformVersion)));
        }

        /// <summary>
        /// The literal "latest" outranks {packageVersion}, so a path ending in "latest" never
        /// arrives here with packageVersion "latest".
        /// </summary>
        [ApiVersionRoute("{platformVersion}/platforms/{packageVersion}", "1.0")]
        [ApiVersionRoute("{platformVersion}/{platformGroupName}/{packageVersion}", "2.0")]
        public async Task<Package> GetPlatformUpdate(string platformVersion, string packageVersion, string platformGroupName = "platform")
        {
            return ToPackage(await Repository.GetUpdatePlatformAsync(platformGroupName, SitecoreVersionInfo.Parse(platformVersion), SitecoreVersionInfo.Parse(packageVersion)).ConfigureAwait(false));
        }

        /// <summary>
        /// Like the platform routes, the literal "latest" outranks {packageVersion} in
        /// GetModuleUpdate's path, so this action receives such requests.
        /// </summary>
        [Route("{platformVersion}/modules/{moduleName}/{moduleVersion}/latest")]
        public Task<IHttpActionResult> GetLatestModuleUpdate(string platformVersion, string moduleName, string moduleVersion)
        {
            // The repository gets the module name first, then the platform version, then the
            // module version.
            return LatestAsync(Repository.GetUpdatesModuleAsync(moduleName, SitecoreVersionInfo.Parse(platformVersion), SitecoreVersionInfo.Parse(moduleVersion)));
        }

        [Route("{platformVersion}/modules/{moduleName}/{moduleVersion}")]
        public Task<IEnumerable<Package>> GetModuleUpdates(string platformVersion, string moduleName, string moduleVersion)
        {
            // An empty listing gives an empty list, where GetLatestModuleUpdate answers 404
            // instead.
            return ListAsync(Repository.GetUpdatesModuleAsync(moduleName, SitecoreVersionInfo.Parse(platformVersion), SitecoreVersionInfo.Parse(moduleVersion)));
        }

        [Route("{platformVersion}/modules/{moduleName}/{moduleVersion}/{packageVersion}")]
        public async Task<Package> GetModuleUpdate(string platformVersion, string moduleName, string moduleVersion, string packageVersion)
        {
            return ToPackage(await Repository.GetUpdateModuleAsync(moduleName, SitecoreVersionInfo.Parse(platformVersion), SitecoreVersionInfo.Parse(moduleVersion), SitecoreVersionInfo.Parse(packageVersion)).ConfigureAwait(false));
        }
    }
}
