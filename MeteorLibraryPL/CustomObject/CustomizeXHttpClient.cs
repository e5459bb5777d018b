/*
 * An HttpClient that also carries a settable request message, created empty.
 */
using System.Net.Http;

namespace MeteorLibraryPL.CustomObject
{
    public class CustomizeXHttpClient : HttpClient
    {
        public HttpRequestMessage Request { get; set; } = new HttpRequestMessage();
    }
}
