/*
 * Makes a DirectoryInfoBase for a path by wrapping a System.IO.DirectoryInfo in
 * DirectoryInfoWrapper.
 */
using System.IO;

namespace Sitecore.PackageManagementService.Abstractions.IO
{
    public class DirectoryInfoFactory : IDirectoryInfoFactory
    {
        public DirectoryInfoBase FromDirectoryName(string directoryName)
        {
            return new DirectoryInfoWrapper(new DirectoryInfo(directoryName));
        }
    }
}
