// Stand-in for Microsoft.Owin.Hosting.WebApp, the OWIN self-host, whose package NuGet doesn't
// serve here: it builds the app as TestServer does and serves it over System.Net.HttpListener.
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Microsoft.Owin.Hosting
{
    public static class WebApp
    {
        /// <summary>
        /// Serves the app at url (such as "http://localhost:60778/") until the result is disposed.
        /// </summary>
        public static IDisposable Start<TStartup>(string url)
        {
            var invoker = new HttpMessageInvoker(OwinStartup.Build<TStartup>());
            var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            Task.Run(() => ListenAsync(listener, invoker));

            return listener;
        }

        private static async Task ListenAsync(HttpListener listener, HttpMessageInvoker invoker)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception) when (!listener.IsListening)
                {
                    return;
                }

                _ = ServeAsync(context, invoker);
            }
        }

        private static async Task ServeAsync(HttpListenerContext context, HttpMessageInvoker invoker)
        {
            try
            {
                var request = new HttpRequestMessage(new HttpMethod(context.Request.HttpMethod), context.Request.Url);
                if (context.Request.HasEntityBody)
                {
                    request.Content = new StreamContent(context.Request.InputStream);
                }

                foreach (var name in context.Request.Headers.AllKeys)
                {
                    var values = context.Request.Headers.GetValues(name);
                    if (!request.Headers.TryAddWithoutValidation(name, values))
                    {
                        request.Content?.Headers.TryAddWithoutValidation(name, values);
                    }
                }

                using (var response = await invoker.SendAsync(request, CancellationToken.None).ConfigureAwait(false))
                {
                    context.Response.StatusCode = (int)response.StatusCode;
                    var body = new byte[0];
                    if (response.Content != null)
                    {
                        body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        // Only the status, the body and the content headers reach the client;
                        // headers on the response itself, such as Location, are dropped in this
                        // stub, whereas the OWIN self-host passes them on.
                        foreach (var header in response.Content.Headers.Where(h => h.Key != "Content-Length"))
                        {
                            context.Response.AddHeader(header.Key, string.Join(", ", header.Value));
                        }
                    }

                    context.Response.ContentLength64 = body.Length;
                    await context.Response.OutputStream.WriteAsync(body, 0, body.Length).ConfigureAwait(false);
                }
            }
            finally
            {
                context.Response.Close();
            }
        }
    }
}
