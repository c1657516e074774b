/*
 * Passes file opening and writing straight to the static System.IO.File methods; the caller
 * disposes the returned stream.
 */
using System.IO;

namespace Sitecore.PackageManagementService.Abstractions.IO
{
    public class FileWrapper : FileBase
    {
        public override Stream OpenRead(string path)
        {
            return File.OpenRead(path);
        }

        public override void WriteAllText(string path, string contents)
        {
            File.WriteAllText(path, contents);
        }
    }
}
