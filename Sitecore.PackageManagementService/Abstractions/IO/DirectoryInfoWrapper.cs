/*
 * Adapts System.IO.DirectoryInfo to DirectoryInfoBase by passing each call through, and wraps
 * every file and subdirectory it lists so callers stay on the abstract types.
 */
using System;
using System.IO;
using System.Linq;

namespace Sitecore.PackageManagementService.Abstractions.IO
{
    public class DirectoryInfoWrapper : DirectoryInfoBase
    {
        private readonly DirectoryInfo _directoryInfo;


        public DirectoryInfoWrapper(DirectoryInfo directoryInfo)
        {
            if (directoryInfo == null)
                throw new ArgumentNullException(nameof(directoryInfo));

            _directoryInfo = directoryInfo;
        }


        public override string Name => _directoryInfo.Name;

        public override FileInfoBase[] GetFiles()
        {
            // The cast makes Select yield FileInfoBase, so ToArray builds the base-type array the
            // override must return.
            return _directoryInfo.GetFiles().Select(f => (FileInfoBase)new FileInfoWrapper(f)).ToArray();
        }

        public override DirectoryInfoBase[] GetDirectories()
        {
            return _directoryInfo.GetDirectories().Select(d => (DirectoryInfoBase)new DirectoryInfoWrapper(d)).ToArray();
        }
    }
}
