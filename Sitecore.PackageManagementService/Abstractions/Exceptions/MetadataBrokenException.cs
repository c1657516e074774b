using System;

namespace Sitecore.PackageManagementService.Abstractions.Exceptions
{
    /// <summary>
    /// A package's metadata file can't be read as PackageMetaInfo.
    /// </summary>
    public class MetadataBrokenException : Exception
    {
        public MetadataBrokenException(string message) : base(message)
        {
        }
    }
}
