using System;

namespace Sitecore.PackageManagementService.Abstractions.Exceptions
{
    /// <summary>
    /// A package's folder, package file or metadata file is missing.
    /// </summary>
    public class PackageDataCorruptedException : Exception
    {
        public PackageDataCorruptedException(string message) : base(message)
        {
        }
    }
}
