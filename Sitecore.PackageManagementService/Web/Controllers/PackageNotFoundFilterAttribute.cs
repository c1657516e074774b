using System.Net;
using System.Net.Http;
using System.Web.Http.Filters;
using Sitecore.PackageManagementService.Abstractions.Exceptions;

namespace Sitecore.PackageManagementService.Web.Controllers
{
    /// <summary>
    /// Answers 404 with an empty body when a lookup finds no package.
    /// </summary>
    public class PackageNotFoundFilterAttribute : ExceptionFilterAttribute
    {
        public override void OnException(HttpActionExecutedContext actionExecutedContext)
        {
            if (actionExecutedContext.Exception is PackageDataCorruptedException)
            {
                actionExecutedContext.Response = new HttpResponseMessage(HttpStatusCode.NotFound);
            }
        }
    }
}
