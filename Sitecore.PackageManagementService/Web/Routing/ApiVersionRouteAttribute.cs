using System.Collections.Generic;
using System.Web.Http.Routing;

namespace Sitecore.PackageManagementService.Web.Routing
{
    /// <summary>
    /// A route that serves one API version only, so the V1 and V2 routes of the same path don't
    /// compete.
    /// </summary>
    public class ApiVersionRouteAttribute : RouteFactoryAttribute
    {
        private readonly string _version;


        public ApiVersionRouteAttribute(string template, string version) : base(template)
        {
            _version = version;
        }


        public override IDictionary<string, object> Constraints =>
            new HttpRouteValueDictionary { { ApiVersionConstraint.ParameterName, new ApiVersionConstraint(_version) } };
    }
}
