using System.Collections.Generic;

namespace Sitecore.PackageManagementService.Abstractions.Packages
{
    /// <summary>
    /// The content of a package's metadata file.
    /// </summary>
    public class PackageMetaInfo
    {
        public IDictionary<string, string> Properties { get; set; }

        public IEnumerable<PreStepInfo> PreSteps { get; set; }

        public IEnumerable<PostStepInfo> PostSteps { get; set; }
    }
}
