/*
 * Abstract path joining, so tests can substitute System.IO.Path behaviour.
 */
namespace Sitecore.PackageManagementService.Abstractions.IO
{
    public abstract class PathBase
    {
        public abstract string Combine(params string[] paths);
    }
}
