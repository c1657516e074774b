// Stand-in for Microsoft.Owin.Testing.TestServer, whose package can't be restored here: it runs
// the app in memory, and its responses always carry a body, empty where the app set none, as a
// real HTTP host's do.
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Owin.Hosting;

namespace Microsoft.Owin.Testing
{
    public class TestServer : IDisposable
    {
        private TestServer(HttpMessageHandler handler)
        {
            HttpClient = new HttpClient(new BodyHandler { InnerHandler = handler });
        }


        public HttpClient HttpClient { get; }

        public static TestServer Create<TStartup>()
        {
            return new TestServer(OwinStartup.Build<TStartup>());
        }

        public void Dispose()
        {
            HttpClient.Dispose();
        }

        private class BodyHandler : DelegatingHandler
        {
            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                var response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
                response.Content = response.Content ?? new ByteArrayContent(new byte[0]);

                return response;
            }
        }
    }
}
