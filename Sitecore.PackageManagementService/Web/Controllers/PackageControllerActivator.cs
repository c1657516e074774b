/*
 * Builds every Web API controller with one shared repository. Startup installs this class in place
 * of the default activator, and Create passes the repository as the constructor's only argument.
 */
using System;
using System.Net.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Dispatcher;
using Sitecore.PackageManagementService.Abstractions.Repositories;

namespace Sitecore.PackageManagementService.Web.Controllers
{
    /// <summary>
    /// Creates each controller with the repository that Startup chose.
    /// </summary>
    public class PackageControllerActivator : IHttpControllerActivator
    {
        private readonly PackageRepository _repository;


        public PackageControllerActivator(PackageRepository repository)
        {
            if (repository == null)
                throw new ArgumentNullException(nameof(repository));

            _repository = repository;
        }


        public IHttpController Create(HttpRequestMessage request, HttpControllerDescriptor controllerDescriptor, Type controllerType)
        {
            // Each controller type needs a public constructor that takes a PackageRepository. A
            // type without one makes Activator.CreateInstance throw MissingMethodException.
            return (IHttpController)Activator.CreateInstance(controllerType, _repository);
        }
    }
}
