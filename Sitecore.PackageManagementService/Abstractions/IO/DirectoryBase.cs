/*
 * Abstract directory checks and creation, so tests can substitute them.
 */
namespace Sitecore.PackageManagementService.Abstractions.IO
{
    public abstract class DirectoryBase
    {
        public abstract bool Exists(string path);

        public abstract void CreateDirectory(string path);
    }
}
