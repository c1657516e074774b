using System.Configuration;

namespace Sitecore.PackageManagementService.Abstractions.Configurations
{
    public class ConnectionStringFactory
    {
        /// <summary>
        /// Returns null when no connection string of that name is configured.
        /// </summary>
        public virtual string GetConnectionString(string name)
        {
            return ConfigurationManager.ConnectionStrings[name]?.ConnectionString;
        }
    }
}
