/*
 * Each property holds one wrapper, built with the FileSystem and returned on every read; none of
 * these wrappers holds state of its own.
 */
namespace Sitecore.PackageManagementService.Abstractions.IO
{
    /// <summary>
    /// The real file system, over System.IO.
    /// </summary>
    public class FileSystem : IFileSystem
    {
        public FileBase File { get; } = new FileWrapper();

        public DirectoryBase Directory { get; } = new DirectoryWrapper();

        public IFileInfoFactory FileInfo { get; } = new FileInfoFactory();

        public PathBase Path { get; } = new PathWrapper();

        public IDirectoryInfoFactory DirectoryInfo { get; } = new DirectoryInfoFactory();
    }
}
