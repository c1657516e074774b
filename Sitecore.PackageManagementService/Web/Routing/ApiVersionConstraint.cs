/*
 * Route constraint that lets a route match only requests asking for its API version, which it
 * reads from the query string. ApiVersionRouteAttribute attaches one to each versioned route, so a
 * V1 path and a V2 path of the same shape resolve to different actions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http.Routing;

namespace Sitecore.PackageManagementService.Web.Routing
{
    /// <summary>
    /// Matches when the request's api-version query value is the route's version; a request that
    /// names none asks for "1.0".
    /// </summary>
    public class ApiVersionConstraint : IHttpRouteConstraint
    {
        public const string ParameterName = "api-version";

        private readonly string _version;


        public ApiVersionConstraint(string version)
        {
            _version = version;
        }


        public bool Match(HttpRequestMessage request, IHttpRoute route, string parameterName, IDictionary<string, object> values,
            HttpRouteDirection routeDirection)
        {
            // The parameter name is matched without regard to case, so "API-Version" counts too.
            // If the name appears twice, the first value wins.
            var requestedVersion = request.GetQueryNameValuePairs()
                .Where(p => p.Key.Equals(ParameterName, StringComparison.OrdinalIgnoreCase))
                .Select(p => p.Value)
                .FirstOrDefault();

            // Values are compared as exact strings, so "2" or "2.0.0" matches neither "1.0" nor
            // "2.0", and such a request reaches no versioned route.
            return (requestedVersion ?? "1.0") == _version;
        }
    }
}
