/*
 * Joins path parts with System.IO.Path.Combine, which restarts at any rooted part.
 */
namespace Sitecore.PackageManagementService.Abstractions.IO
{
    public class PathWrapper : PathBase
    {
        public override string Combine(params string[] paths)
        {
            return System.IO.Path.Combine(paths);
        }
    }
}
