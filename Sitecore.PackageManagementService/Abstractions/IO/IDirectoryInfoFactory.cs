/*
 * Turns a directory path into an abstract DirectoryInfoBase for listing.
 */
namespace Sitecore.PackageManagementService.Abstractions.IO
{
    public interface IDirectoryInfoFactory
    {
        DirectoryInfoBase FromDirectoryName(string directoryName);
    }
}
