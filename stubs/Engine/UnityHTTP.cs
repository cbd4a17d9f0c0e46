// Stand-in for the UnityHTTP library's HTTP.Request: a real GET or POST, polled with isDone.
using System;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

namespace HTTP
{
    public class Response
    {
        public int status;
        public byte[] Bytes;
    }

    public class Request
    {
        readonly string method, uri;
        Task<Response> task;

        /// <summary>
        /// enableCookies is ignored in this stub, while UnityHTTP uses it to turn cookie handling
        /// on or off for the request.
        /// </summary>
        public Request(string method, string uri, bool enableCookies = true) { this.method = method; this.uri = uri; }

        public void Send() { task = Runtime.Track(Fetch()); }

        async Task<Response> Fetch()
        {
            using HttpResponseMessage r = await Runtime.Http.SendAsync(new HttpRequestMessage(new HttpMethod(method), uri));
            return new Response { status = (int)r.StatusCode, Bytes = await r.Content.ReadAsByteArrayAsync() };
        }

        public bool isDone { get { if (task != null && task.IsCompleted) Runtime.Observed(task); return task != null && task.IsCompleted; } }
        public Exception exception { get { return isDone && task.IsFaulted ? task.Exception.GetBaseException() : null; } }
        public Response response { get { return isDone && !task.IsFaulted ? task.Result : null; } }
    }
}
