using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using ClassLibrary.ServiceAccessLayer;

namespace ClassLibrary.Network
{
    /// <summary>
    /// Sends a request and returns its response body, for the caller to parse as JSON. A failed
    /// request throws its WebException.
    /// </summary>
    public class HttpJsonWebClient : JsonWebClient
    {
        public Uri Uri { get; private set; }
        public string Body { get; private set; }

        public override void Initialize(Uri uri)
        {
            Uri = uri;
            ClearStream();
        }

        public override void ClearStream()
        {
            Body = null;
        }

        public override async Task<string> DoRequestAsync(WebRequest wr)
        {
            using (var response = await wr.GetResponseAsync())
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                Body = await reader.ReadToEndAsync();
            }
            return Body;
        }
    }
}
