// Stand-in for the UseWebApi extension of Microsoft.AspNet.WebApi.Owin, which can't be restored
// here: the app is served by Web API's own in-memory HttpServer.
using System.Web.Http;

namespace Owin
{
    public static class WebApiAppBuilderExtensions
    {
        public static IAppBuilder UseWebApi(this IAppBuilder app, HttpConfiguration configuration)
        {
            app.Handler = new HttpServer(configuration);
            return app;
        }
    }
}
