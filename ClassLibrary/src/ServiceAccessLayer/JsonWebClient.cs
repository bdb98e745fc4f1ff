/*
 * Contract for a web client: implementations set up on a Uri, can clear their stream, and answer a
 * WebRequest with a string asynchronously.
 */
using System;
using System.Net;
using System.Threading.Tasks;

namespace ClassLibrary.ServiceAccessLayer
{
    public abstract class JsonWebClient
    {
        public abstract void Initialize(Uri uri);
        public abstract void ClearStream();
        public abstract Task<string> DoRequestAsync ( WebRequest wr );

    }
}
