namespace Sitecore.PackageManagementService.Abstractions.IO
{
    /// <summary>
    /// The file system as the repositories see it, so tests can substitute it. FileSystem is the
    /// real one.
    /// </summary>
    public interface IFileSystem
    {
        FileBase File { get; }

        DirectoryBase Directory { get; }

        IFileInfoFactory FileInfo { get; }

        PathBase Path { get; }

        IDirectoryInfoFactory DirectoryInfo { get; }
    }
}
