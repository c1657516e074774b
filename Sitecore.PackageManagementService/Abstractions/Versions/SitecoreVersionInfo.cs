using System;

namespace Sitecore.PackageManagementService.Abstractions.Versions
{
    /// <summary>
    /// The version of a platform or module that a package applies to.
    /// </summary>
    public class SitecoreVersionInfo : PackageVersionInfo
    {
        private SitecoreVersionInfo(Version version) : base(version)
        {
        }


        public new static SitecoreVersionInfo Parse(string version)
        {
            return new SitecoreVersionInfo(Version.Parse(version));
        }
    }
}
