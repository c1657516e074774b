/*
 * Streams an update's package file, either for a platform group or for a module. It looks up the
 * update's PackageInfo in the repository and passes that lookup to DownloadAsync.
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
    /// The package file of an update, under the path of its description with a "download/" prefix.
    /// </summary>
    [RoutePrefix("api/download/updates")]
    public class DownloadUpdateController : PackageController
    {
        public DownloadUpdateController(PackageRepository repository) : base(repository)
        {
        }


        /// <summary>
        /// Under V1 the segment is the literal "platforms", so platformGroupName is absent and
        /// defaults to "platform". Under V2 the segment itself is the group name.
        /// </summary>
        [ApiVersionRoute("{platformVersion}/platforms/{packageVersion}", "1.0")]
        [ApiVersionRoute("{platformVersion}/{platformGroupName}/{packageVersion}", "2.0")]
        public Task<HttpResponseMessage> GetPlatformUpdatePackage(string platformVersion, string packageVersion, string platformGroupName = "platform")
        {
            return DownloadAsync(Repository.GetUpdatePlatformAsync(platformGroupName, SitecoreVersionInfo.Parse(platformVersion), SitecoreVersionInfo.Parse(packageVersion)));
        }

        /// <summary>
        /// A plain Route carries no api-version constraint, so this path answers whatever
        /// api-version the request names, or none.
        /// </summary>
        [Route("{platformVersion}/modules/{moduleName}/{moduleVersion}/{packageVersion}")]
        public Task<HttpResponseMessage> GetModuleUpdatePackage(string platformVersion, string moduleName, string moduleVersion, string packageVersion)
        {
            // All four route strings are parsed as SitecoreVersionInfo, the package version
            // included. Hotfix downloads differ: they parse their package version as
            // PackageVersionInfo.
            return DownloadAsync(Repository.GetUpdateModuleAsync(moduleName, SitecoreVersionInfo.Parse(platformVersion), SitecoreVersionInfo.Parse(moduleVersion), SitecoreVersionInfo.Parse(packageVersion)));
        }
    }
}
