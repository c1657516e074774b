/*
 * Turns a file path into an abstract FileInfoBase for reading.
 */
namespace Sitecore.PackageManagementService.Abstractions.IO
{
    public interface IFileInfoFactory
    {
        FileInfoBase FromFileName(string fileName);
    }
}
