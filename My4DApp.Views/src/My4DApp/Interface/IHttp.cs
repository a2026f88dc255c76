/*
 * Lets a platform hand the shared code its own HttpClientHandler.
 */
using System.Net.Http;

namespace My4DApp.Interface
{
    public interface IHttp
    {
        HttpClientHandler GetHandler();
    }
}
