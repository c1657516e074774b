/*
 * Makes a FileInfoBase for a path by wrapping a System.IO.FileInfo.
 */
using System.IO;

namespace Sitecore.PackageManagementService.Abstractions.IO
{
    public class FileInfoFactory : IFileInfoFactory
    {
        public FileInfoBase FromFileName(string fileName)
        {
            return new FileInfoWrapper(new FileInfo(fileName));
        }
    }
}
