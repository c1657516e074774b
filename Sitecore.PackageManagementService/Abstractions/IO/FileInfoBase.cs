using System.IO;

namespace Sitecore.PackageManagementService.Abstractions.IO
{
    public abstract class FileInfoBase
    {
        public abstract string Name { get; }

        public abstract string FullName { get; }

        /// <summary>
        /// Size of the file in bytes.
        /// </summary>
        public abstract long Length { get; }

        public abstract StreamReader OpenText();
    }
}
