/*
 * Builds the Web API app. A package repository is chosen once at start-up and shared with every
 * controller through PackageControllerActivator. A global filter turns
 * PackageDataCorruptedException into 404, and the controllers' attribute routes become the app's
 * routes. Program and TestServer start the app through the OWIN convention, which calls
 * Configuration.
 */
using System.Web.Http;
using System.Web.Http.Dispatcher;
using Owin;
using Sitecore.PackageManagementService.Abstractions.Configurations;
using Sitecore.PackageManagementService.Abstractions.IO;
using Sitecore.PackageManagementService.Abstractions.Repositories;
using Sitecore.PackageManagementService.AzureStorageProvider;
using Sitecore.PackageManagementService.AzureStorageProvider.Packages;
using Sitecore.PackageManagementService.AzureStorageProvider.Repositories;
using Sitecore.PackageManagementService.FileSystemProvider.Repositories;
using Sitecore.PackageManagementService.Web.Controllers;

namespace Sitecore.PackageManagementService.Web
{
    public class Startup
    {
        public void Configuration(IAppBuilder app)
        {
            var config = new HttpConfiguration();
            // One repository instance serves the whole life of the app, so concurrent requests
            // share it.
            config.Services.Replace(typeof(IHttpControllerActivator), new PackageControllerActivator(CreateRepository()));
            config.Filters.Add(new PackageNotFoundFilterAttribute());
            // Attribute routes, the ApiVersionRoute ones included, are the only routes mapped, so
            // without this call no action is reachable.
            config.MapHttpAttributeRoutes();

            app.UseWebApi(config);
        }

        /// <summary>
        /// Azure Blob storage when the AzureStorage connection string is set, else the folders that
        /// the settings name.
        /// </summary>
        private static PackageRepository CreateRepository()
        {
            var serviceWrapper = new ServiceWrapper();
            var connectionStringFactory = new ConnectionStringFactory();

            // A missing, empty or whitespace-only AzureStorage connection string selects the file
            // system repository.
            if (string.IsNullOrWhiteSpace(connectionStringFactory.GetConnectionString(AzureBlobRepository.AzureStorageConnectionStringName)))
            {
                return new FileSystemRepository(new FileSystem(), serviceWrapper);
            }

            // The same path factory instance goes to both the repository and the package info
            // factory.
            var pathFactory = new AzureStoragePathFactory(serviceWrapper);

            return new AzureBlobRepository(connectionStringFactory, pathFactory, new AzureBlobPackageInfoFactory(serviceWrapper, pathFactory));
        }
    }
}
