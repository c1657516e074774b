using System.Configuration;

namespace Sitecore.PackageManagementService.Abstractions.Configurations
{
    /// <summary>
    /// Reads the service's settings from appSettings. Virtual, so tests can substitute them.
    /// </summary>
    public class ServiceWrapper
    {
        public virtual string HotfixesRoot => ConfigurationManager.AppSettings[nameof(HotfixesRoot)];

        public virtual string UpdatesRoot => ConfigurationManager.AppSettings[nameof(UpdatesRoot)];

        public virtual string PackageFileName => ConfigurationManager.AppSettings[nameof(PackageFileName)];

        public virtual string MetadataFileName => ConfigurationManager.AppSettings[nameof(MetadataFileName)];
    }
}
