/*
 * Abstract view of one directory: its name, its files and its subdirectories.
 */
namespace Sitecore.PackageManagementService.Abstractions.IO
{
    public abstract class DirectoryInfoBase
    {
        public abstract string Name { get; }

        public abstract FileInfoBase[] GetFiles();

        public abstract DirectoryInfoBase[] GetDirectories();
    }
}
