/*
 * Adapts one System.IO.FileInfo to FileInfoBase, passing each property and OpenText straight to
 * it.
 */
using System;
using System.IO;

namespace Sitecore.PackageManagementService.Abstractions.IO
{
    public class FileInfoWrapper : FileInfoBase
    {
        private readonly FileInfo _fileInfo;


        public FileInfoWrapper(FileInfo fileInfo)
        {
            if (fileInfo == null)
                throw new ArgumentNullException(nameof(fileInfo));

            _fileInfo = fileInfo;
        }


        public override string Name => _fileInfo.Name;

        public override string FullName => _fileInfo.FullName;

        /// <summary>
        /// FileInfo.Length throws FileNotFoundException if the file is gone, and
        /// FileSystemRepository reads this as the package size.
        /// </summary>
        public override long Length => _fileInfo.Length;

        public override StreamReader OpenText()
        {
            return _fileInfo.OpenText();
        }
    }
}
