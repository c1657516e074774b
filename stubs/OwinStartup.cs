// Part of the OWIN stand-ins: builds an app by the OWIN startup convention, which calls the
// startup class's Configuration(IAppBuilder) method.
using System;
using System.Net.Http;
using Owin;

namespace Microsoft.Owin.Hosting
{
    internal static class OwinStartup
    {
        private class AppBuilder : IAppBuilder
        {
            public HttpMessageHandler Handler { get; set; }
        }

        internal static HttpMessageHandler Build<TStartup>()
        {
            var app = new AppBuilder();
            typeof(TStartup).GetMethod("Configuration", new[] { typeof(IAppBuilder) })
                .Invoke(Activator.CreateInstance<TStartup>(), new object[] { app });

            return app.Handler;
        }
    }
}
