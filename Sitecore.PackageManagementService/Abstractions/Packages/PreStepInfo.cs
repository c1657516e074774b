/*
 * One pre-step listed in a package's metadata, with its description.
 */
namespace Sitecore.PackageManagementService.Abstractions.Packages
{
    public class PreStepInfo
    {
        public string Name { get; set; }

        public string Description { get; set; }
    }
}
