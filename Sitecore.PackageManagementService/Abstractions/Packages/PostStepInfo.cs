/*
 * One post-step listed in a package's metadata, with its description.
 */
namespace Sitecore.PackageManagementService.Abstractions.Packages
{
    public class PostStepInfo
    {
        public string Name { get; set; }

        public string Description { get; set; }
    }
}
