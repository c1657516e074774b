// Stand-in for IAppBuilder of the OWIN package "Owin", which NuGet doesn't serve here. It holds
// only what UseWebApi hands it: the message handler that serves every request of the app.
using System.Net.Http;

namespace Owin
{
    public interface IAppBuilder
    {
        HttpMessageHandler Handler { get; set; }
    }
}
