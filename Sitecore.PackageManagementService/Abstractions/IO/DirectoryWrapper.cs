/*
 * Passes directory checks and creation straight through to the static System.IO.Directory methods,
 * so they act on the real disk.
 */
using System.IO;

namespace Sitecore.PackageManagementService.Abstractions.IO
{
    public class DirectoryWrapper : DirectoryBase
    {
        public override bool Exists(string path)
        {
            return Directory.Exists(path);
        }

        public override void CreateDirectory(string path)
        {
            Directory.CreateDirectory(path);
        }
    }
}
