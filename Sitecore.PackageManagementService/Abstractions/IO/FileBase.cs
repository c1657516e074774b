/*
 * Abstract file opening and writing, so tests can substitute the real disk.
 */
using System.IO;

namespace Sitecore.PackageManagementService.Abstractions.IO
{
    public abstract class FileBase
    {
        public abstract Stream OpenRead(string path);

        public abstract void WriteAllText(string path, string contents);
    }
}
