/*
 * Builds absolute request URLs for integration tests of a package management web API at one fixed
 * local base address. Static classes V1 and V2 each hold four instantiable route classes, covering
 * hotfixes, updates, update downloads and hotfix downloads. Every method starts a StringBuilder
 * with the base address plus its class's route prefix, then appends a path template filled by
 * string.Format. V2 templates take one extra final placeholder, which receives the api-version
 * query string. The route classes keep no state, so instances can be shared and methods called in
 * any order.
 */
using System.Text;

namespace Sitecore.PackageManagementService.IntegrationTests.Helpers
{
    public static class RoutesBuildHelper
    {
        /// <summary>
        /// Root of every URL built here. The trailing slash is required because no route prefix
        /// begins with one. Changing the host or port moves every test's requests at once.
        /// </summary>
        private const string ServiceUrl = "http://localhost:60778/api/";

        /// <summary>
        /// V1 URLs carry no query string and end at their last path segment.
        /// </summary>
        public static class V1
        {
            /// <summary>
            /// Module routes place the package name and source version after "modules/". Platform
            /// routes place only versions after "platforms/".
            /// </summary>
            public class HotfixesRoute
            {
                private const string RoutePrefix = "hotfixes/";
                /// <summary>
                /// Placeholders are filled strictly by position. Reordering a segment here without
                /// changing the matching string.Format arguments silently changes the path.
                /// </summary>
                private const string GetLatestModuleHotfix = "modules/{0}/{1}/latest";
                private const string GetLatestPlatformHotfix = "platforms/{0}/latest";
                private const string GetPlatformHotfixes = "platforms/{0}";
                private const string GetModuleHotfixes = "modules/{0}/{1}";
                private const string GetModuleHotfix = "modules/{0}/{1}/{2}";
                private const string GetPlatformHotfix = "platforms/{0}/{1}";

                public string GetLatestModuleHotfixUrl(string packageName, string packageSourceVersion)
                {
                    // string.Format inserts each value verbatim with no URL encoding, so a value
                    // containing '/' or '?' changes the path structure. A null argument formats as
                    // an empty string, which leaves an empty segment such as
                    // "modules//1.0/latest".
                    StringBuilder s = new StringBuilder(ServiceUrl + RoutePrefix);
                    s.Append(string.Format(GetLatestModuleHotfix, packageName, packageSourceVersion));
                    return s.ToString();
                }

                public string GetLatestPlatformHotfixUrl(string packageSourceVersion)
                {
                    StringBuilder s = new StringBuilder(ServiceUrl + RoutePrefix);
                    s.Append(string.Format(GetLatestPlatformHotfix, packageSourceVersion));
                    return s.ToString();
                }

                /// <summary>
                /// Gives the same path as the latest-platform route without the "/latest" suffix.
                /// </summary>
                public string GetPlatformHotfixesUrl(string packageVersion)
                {
                    StringBuilder s = new StringBuilder(ServiceUrl + RoutePrefix);
                    s.Append(string.Format(GetPlatformHotfixes, packageVersion));
                    return s.ToString();
                }

                public string GetModuleHotfixesUrl(string packageName, string packageSourceVersion)
                {
                    StringBuilder s = new StringBuilder(ServiceUrl + RoutePrefix);
                    s.Append(string.Format(GetModuleHotfixes, packageName, packageSourceVersion));
                    return s.ToString();
                }

                /// <summary>
                /// The source version fills the first slot and the package version the second:
                /// ("9.0", "9.0.1") gives .../hotfixes/platforms/9.0/9.0.1.
                /// </summary>
                public string GetPlatformHotfixUrl(string packageSourceVersion,
                    string packageVersion)
                {
                    StringBuilder s = new StringBuilder(ServiceUrl + RoutePrefix);
                    s.Append(string.Format(GetPlatformHotfix, packageSourceVersion, packageVersion));
                    return s.ToString();
                }

                /// <summary>
                /// Three segments follow "modules/" in the order name, source version, package
                /// version.
                /// </summary>
                public string GetModuleHotfixUrl(string packageName, string packageSourceVersion,
                    string packageVersion)
                {
                    StringBuilder s = new StringBuilder(ServiceUrl + RoutePrefix);
                    s.Append(string.Format(GetModuleHotfix, packageName, packageSourceVersion, packageVersion));
                    return s.ToString();
                }
            }

            /// <summary>
            /// Every update template puts the platform version first, ahead of "modules" or
            /// "platforms".
            /// </summary>
            public class UpdatesRoute
            {
                private const string RoutePrefix = "updates/";
                private const string GetLatestModuleUpdate = "{0}/modules/{1}/{2}/latest";
                private const string GetLatestPlatformUpdate = "{0}/platforms/latest";
                private const string GetPlatformUpdates = "{0}/platforms";
                private const string GetModuleUpdates = "{0}/modules/{1}/{2}";
                private const string GetModuleUpdate = "{0}/modules/{1}/{2}/{3}";
                private const string GetPlatformUpdate = "{0}/platforms/{1}";

                public string GetLatestModuleUpdateUrl(string platformVersion, string packageName, string packageSourceVersion)
                {
                    StringBuilder s = new StringBuilder(ServiceUrl + RoutePrefix);
                    s.Append(string.Format(GetLatestModuleUpdate, platformVersion, packageName, packageSourceVersion));
                    return s.ToString();
                }

                /// <summary>
                /// For example, "9.0" gives .../updates/9.0/platforms/latest.
                /// </summary>
                public string GetLatestPlatformUpdateUrl(string platformVersion)
                {
                    StringBuilder s = new StringBuilder(ServiceUrl + RoutePrefix);
                    s.Append(string.Format(GetLatestPlatformUpdate, platformVersion));
                    return s.ToString();
                }

                public string GetPlatformUpdatesUrl(string platformVersion)
                {
                    StringBuilder s = new StringBuilder(ServiceUrl + RoutePrefix);
                    s.Append(string.Format(GetPlatformUpdates, platformVersion));
                    return s.ToString();
                }

                /// <summary>
                /// Same path as the latest-module route without the trailing "/latest".
                /// </summary>
                public string GetModuleUpdatesUrl(string platformVersion, string packageName, string packageSourceVersion)
                {
                    StringBuilder s = new StringBuilder(ServiceUrl + RoutePrefix);
                    s.Append(string.Format(GetModuleUpdates, platformVersion, packageName, packageSourceVersion));
                    return s.ToString();
                }

                /// <summary>
                /// ("9.0", "9.1") gives .../updates/9.0/platforms/9.1.
                /// </summary>
                public string GetPlatformUpdateUrl(string platformVersion, string packageVersion)
                {
                    StringBuilder s = new StringBuilder(ServiceUrl + RoutePrefix);
                    s.Append(string.Format(GetPlatformUpdate, platformVersion, packageVersion));
                    return s.ToString();
                }

                /// <summary>
                /// Four placeholders are filled in parameter order, which matches the template's
                /// segment order.
                /// </summary>
                public string GetModuleUpdateUrl(string platformVersion, string packageName,
                    string packageSourceVersion, string packageVersion)
                {
                    StringBuilder s = new StringBuilder(ServiceUrl + RoutePrefix);
                    s.Append(string.Format(GetModuleUpdate, platformVersion, packageName, packageSourceVersion, packageVersion));
                    return s.ToString();
                }
            }

            /// <summary>
            /// Uses the same segment layout as the single-package update routes, but under the
            /// "download/updates/" prefix.
            /// </summary>
            public class DownloadUpdateRoute
            {
                private const string RoutePrefix = "download/updates/";
                private const string DownloadModulePackage = "{0}/modules/{1}/{2}/{3}";
                private const string DownloadPlatformPackage = "{0}/platforms/{1}";

                public string GetDownloadModulePackageUrl(string platformVersion, string packageName, string packageSourceVersion, string packageVersion)
                {
                    StringBuilder s = new StringBuilder(ServiceUrl + RoutePrefix);
                    s.Append(string.Format(DownloadModulePackage, platformVersion, packageName, packageSourceVersion, packageVersion));
                    return s.ToString();
                }

                public string GetDownloadPlatformPackageUrl(string platformVersion, string packageVersion)
                {
                    StringBuilder s = new StringBuilder(ServiceUrl + RoutePrefix);
                    s.Append(string.Format(DownloadPlatformPackage, platformVersion, packageVersion));
                    return s.ToString();
                }
            }

            /// <summary>
            /// Mirrors the single-hotfix routes of HotfixesRoute, but under the
            /// "download/hotfixes/" prefix.
            /// </summary>
            public class DownloadHotfixRoute
            {
                private const string RoutePrefix = "download/hotfixes/";
                private const string DownloadModulePackage = "modules/{0}/{1}/{2}";
                private const string DownloadPlatformPackage = "platforms/{0}/{1}";

                public string GetDownloadModulePackageUrl(string packageName, string packageSourceVersion,
                    string packageVersion)
                {
                    StringBuilder s = new StringBuilder(ServiceUrl + RoutePrefix);
                    s.Append(string.Format(DownloadModulePackage, packageName, packageSourceVersion, packageVersion));
                    return s.ToString();
                }

                /// <summary>
                /// The parameter named platformVersion fills the first "platforms/" slot. ("9.0",
                /// "9.0.1") gives .../download/hotfixes/platforms/9.0/9.0.1.
                /// </summary>
                public string GetDownloadPlatformPackageUrl(string platformVersion, string packageVersion)
                {
                    StringBuilder s = new StringBuilder(ServiceUrl + RoutePrefix);
                    s.Append(string.Format(DownloadPlatformPackage, platformVersion, packageVersion));
                    return s.ToString();
                }
            }
        }

        /// <summary>
        /// V2 routes differ from V1 in two ways: several paths drop the literal "modules" or
        /// "platforms" segment, and every URL ends with the version query string.
        /// </summary>
        public static class V2
        {
            /// <summary>
            /// Passed as the last format argument of every V2 template. It begins with '?', so its
            /// placeholder must stay at the very end of each template for the result to remain a
            /// valid path plus query.
            /// </summary>
            private const string ServiceVersionQueryString = "?api-version=2.0";
        
            /// <summary>
            /// Hotfix paths start directly with the package name, so module and platform requests
            /// share the same templates.
            /// </summary>
            public class HotfixesRoute
            {
                private const string RoutePrefix = "hotfixes/";
                /// <summary>
                /// The final placeholder receives the query string with no separator, which makes
                /// "latest?api-version=2.0" a single token.
                /// </summary>
                private const string GetLatestHotfix = "{0}/{1}/latest{2}";
                private const string GetHotfixes = "{0}/{1}{2}";
                private const string GetHotfix = "{0}/{1}/{2}{3}";

                public string GetLatestModuleHotfixUrl(string packageName, string packageSourceVersion)
                {
                    StringBuilder s = new StringBuilder(ServiceUrl + RoutePrefix);
                    s.Append(string.Format(GetLatestHotfix, packageName, packageSourceVersion, ServiceVersionQueryString));
                    return s.ToString();
                }

                /// <summary>
                /// Uses the same template and arguments as the module variant, so equal inputs
                /// produce identical URLs.
                /// </summary>
                public string GetLatestPlatformHotfixUrl(string packageName, string packageSourceVersion)
                {
                    StringBuilder s = new StringBuilder(ServiceUrl + RoutePrefix);
                    s.Append(string.Format(GetLatestHotfix, packageName, packageSourceVersion, ServiceVersionQueryString));
                    return s.ToString();
                }

                /// <summary>
                /// ("Platform", "9.0") gives .../hotfixes/Platform/9.0?api-version=2.0. The module
                /// variant below builds the same string from the same inputs.
                /// </summary>
                public string GetPlatformHotfixesUrl(string packageName, string packageVersion)
                {
                    StringBuilder s = new StringBuilder(ServiceUrl + RoutePrefix);
                    s.Append(string.Format(GetHotfixes, packageName, packageVersion, ServiceVersionQueryString));
                    return s.ToString();
                }

                public string GetModuleHotfixesUrl(string packageName, string packageSourceVersion)
                {
                    StringBuilder s = new StringBuilder(ServiceUrl + RoutePrefix);
                    s.Append(string.Format(GetHotfixes, packageName, packageSourceVersion, ServiceVersionQueryString));
                    return s.ToString();
                }

                /// <summary>
                /// Shares GetHotfix with GetModuleHotfixUrl, so both produce name/source/version
                /// followed by the query string.
                /// </summary>
                public string GetPlatformHotfixUrl(string packageName, string packageSourceVersion,
                    string packageVersion)
                {
                    StringBuilder s = new StringBuilder(ServiceUrl + RoutePrefix);
                    s.Append(string.Format(GetHotfix, packageName, packageSourceVersion, packageVersion, ServiceVersionQueryString));
                    return s.ToString();
                }

                public string GetModuleHotfixUrl(string packageName, string packageSourceVersion,
                    string packageVersion)
                {
                    StringBuilder s = new StringBuilder(ServiceUrl + RoutePrefix);
                    s.Append(string.Format(GetHotfix, packageName, packageSourceVersion, packageVersion, ServiceVersionQueryString));
                    return s.ToString();
                }
            }

            /// <summary>
            /// Module templates keep the literal "modules" segment. Platform templates replace
            /// "platforms" with the platform group name.
            /// </summary>
            public class UpdatesRoute
            {
                private const string RoutePrefix = "updates/";
                private const string GetLatestModuleUpdate = "{0}/modules/{1}/{2}/latest{3}";
                /// <summary>
                /// Platform templates expect the platform version first and the group name second.
                /// </summary>
                private const string GetLatestPlatformUpdate = "{0}/{1}/latest{2}";
                private const string GetPlatformUpdates = "{0}/{1}{2}";
                private const string GetModuleUpdates = "{0}/modules/{1}/{2}{3}";
                private const string GetModuleUpdate = "{0}/modules/{1}/{2}/{3}{4}";
                private const string GetPlatformUpdate = "{0}/{1}/{2}{3}";

                public string GetLatestModuleUpdateUrl(string platformVersion, string packageName,
                    string packageSourceVersion)
                {
                    StringBuilder s = new StringBuilder(ServiceUrl + RoutePrefix);
                    s.Append(string.Format(GetLatestModuleUpdate, platformVersion, packageName, packageSourceVersion, ServiceVersionQueryString));
                    return s.ToString();
                }

                /// <summary>
                /// The parameters arrive as group then version but are passed to the template as
                /// version then group. ("Grp", "9.0") gives
                /// .../updates/9.0/Grp/latest?api-version=2.0.
                /// </summary>
                public string GetLatestPlatformUpdateUrl(string platformGroupName, string platformVersion)
                {
                    StringBuilder s = new StringBuilder(ServiceUrl + RoutePrefix);
                    s.Append(string.Format(GetLatestPlatformUpdate, platformVersion, platformGroupName, ServiceVersionQueryString));
                    return s.ToString();
                }

                /// <summary>
                /// Uses the same argument swap as the latest route: ("Grp", "9.0") gives
                /// .../updates/9.0/Grp?api-version=2.0.
                /// </summary>
                public string GetPlatformUpdatesUrl(string platformGroupName, string platformVersion)
                {
                    StringBuilder s = new StringBuilder(ServiceUrl + RoutePrefix);
                    s.Append(string.Format(GetPlatformUpdates, platformVersion, platformGroupName, ServiceVersionQueryString));
                    return s.ToString();
                }

                /// <summary>
                /// ("9.0", "Mod", "1.0") gives .../updates/9.0/modules/Mod/1.0?api-version=2.0.
                /// </summary>
                public string GetModuleUpdatesUrl(string platformVersion, string packageName,
                    string packageSourceVersion)
                {
                    StringBuilder s = new StringBuilder(ServiceUrl + RoutePrefix);
                    s.Append(string.Format(GetModuleUpdates, platformVersion, packageName, packageSourceVersion, ServiceVersionQueryString));
                    return s.ToString();
                }

                /// <summary>
                /// The path order is version, group, package version. ("Grp", "9.0", "9.1") gives
                /// .../updates/9.0/Grp/9.1?api-version=2.0.
                /// </summary>
                public string GetPlatformUpdateUrl(string platformGroupName, string platformVersion, string packageVersion)
                {
                    StringBuilder s = new StringBuilder(ServiceUrl + RoutePrefix);
                    s.Append(string.Format(GetPlatformUpdate, platformVersion, platformGroupName, packageVersion, ServiceVersionQueryString));
                    return s.ToString();
                }

                /// <summary>
                /// Five placeholders, with the query string filling the last one.
                /// </summary>
                public string GetModuleUpdateUrl(string platformVersion, string packageName,
                    string packageSourceVersion, string packageVersion)
                {
                    StringBuilder s = new StringBuilder(ServiceUrl + RoutePrefix);
                    s.Append(string.Format(GetModuleUpdate, platformVersion, packageName, packageSourceVersion, packageVersion, ServiceVersionQueryString));
                    return s.ToString();
                }
            }

            /// <summary>
            /// Follows the V2 update layouts, but under "download/updates/".
            /// </summary>
            public class DownloadUpdateRoute
            {
                private const string RoutePrefix = "download/updates/";
                private const string DownloadModulePackage = "{0}/modules/{1}/{2}/{3}{4}";
                /// <summary>
                /// Platform version first, then group, then package version, then the query string.
                /// </summary>
                private const string DownloadPlatformPackage = "{0}/{1}/{2}{3}";

                public string GetDownloadModulePackageUrl(string platformVersion, string packageName,
                    string packageSourceVersion, string packageVersion)
                {
                    StringBuilder s = new StringBuilder(ServiceUrl + RoutePrefix);
                    s.Append(string.Format(DownloadModulePackage, platformVersion, packageName, packageSourceVersion, packageVersion, ServiceVersionQueryString));
                    return s.ToString();
                }

                /// <summary>
                /// Unlike the UpdatesRoute platform methods, the parameters are already listed in
                /// path order, so no argument reordering occurs here.
                /// </summary>
                public string GetDownloadPlatformPackageUrl(string platformVersion, string platformGroupName,
                    string packageVersion)
                {
                    StringBuilder s = new StringBuilder(ServiceUrl + RoutePrefix);
                    s.Append(string.Format(DownloadPlatformPackage, platformVersion, platformGroupName, packageVersion, ServiceVersionQueryString));
                    return s.ToString();
                }
            }

            /// <summary>
            /// A single template serves both module and platform downloads.
            /// </summary>
            public class DownloadHotfixRoute
            {
                private const string RoutePrefix = "download/hotfixes/";
                /// <summary>
                /// The three path segments are followed directly by the query string.
                /// </summary>
                private const string DownloadPackage = "{0}/{1}/{2}{3}";

                /// <summary>
                /// ("Mod", "1.0", "1.0.1") gives
                /// .../download/hotfixes/Mod/1.0/1.0.1?api-version=2.0.
                /// </summary>
                public string GetDownloadModulePackageUrl(string packageName, string packageSourceVersion,
                    string packageVersion)
                {
                    StringBuilder s = new StringBuilder(ServiceUrl + RoutePrefix);
                    s.Append(string.Format(DownloadPackage, packageName, packageSourceVersion, packageVersion, ServiceVersionQueryString));
                    return s.ToString();
                }

                /// <summary>
                /// The group name goes first and the platform version second. This is the reverse
                /// of the update and update-download platform routes, which put the version first.
                /// </summary>
                public string GetDownloadPlatformPackageUrl(string platformGroupName, string platformVersion,
                    string packageVersion)
                {
                    StringBuilder s = new StringBuilder(ServiceUrl + RoutePrefix);
                    s.Append(string.Format(DownloadPackage, platformGroupName, platformVersion, packageVersion, ServiceVersionQueryString));
                    return s.ToString();
                }
            }
        }
    }
}
