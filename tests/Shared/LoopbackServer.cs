/*
 * An in-process HTTP server for tests, listening on 127.0.0.1. The constructor asks the OS for a
 * free port, starts an HttpListener on it and runs a background loop. For each request, the loop
 * reads the body (unzipping gzip), records the request under a lock, then answers with the next
 * queued reply or with 200 "{}". Dispose stops the listener, which makes the pending accept throw
 * and ends the loop. RedirectingClient sends requests for fixed external hosts to this server,
 * keeping their path and query.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Threading;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Tests.Shared
{
    /// <summary>
    /// A request as the loopback server received it.
    /// </summary>
    public class RecordedRequest
    {
        public string Method { get; set; }
        public string Path { get; set; }
        public string Query { get; set; }
        public Dictionary<string, string> Headers { get; set; }
        public string ContentType { get; set; }
        public string Body { get; set; }

        /// <summary>
        /// The dictionary is built case-insensitive, so Header("content-type") finds
        /// "Content-Type". A missing header gives null.
        /// </summary>
        public string Header(string name) => Headers.TryGetValue(name, out var v) ? v : null;
    }

    /// <summary>
    /// Test-only HTTP server on 127.0.0.1 and a free port: it records every request and answers
    /// with the queued replies in order (200 "{}" once the queue is empty).
    /// </summary>
    public sealed class LoopbackServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        /// <summary>
        /// The replies are functions so that a reply can depend on the request. Fixed replies are
        /// wrapped in a function that ignores the request.
        /// </summary>
        private readonly ConcurrentQueue<Func<RecordedRequest, (int Status, string Body, string ContentType)>> _replies =
            new ConcurrentQueue<Func<RecordedRequest, (int, string, string)>>();
        private readonly Task _loop;

        /// <summary>
        /// The loop thread adds to this list. Single and the indexer read it under the same lock.
        /// </summary>
        public List<RecordedRequest> Requests { get; } = new List<RecordedRequest>();

        /// <summary>Base address without the final slash, e.g. http://127.0.0.1:41234</summary>
        public string BaseAddress { get; }

        public LoopbackServer()
        {
            // Port 0 lets the OS choose a free port. The probe is stopped so the HttpListener can
            // take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            BaseAddress = $"http://127.0.0.1:{port}";
            // HttpListener prefixes must end with "/".
            _listener.Prefixes.Add(BaseAddress + "/");
            _listener.Start();
            _loop = Task.Run(LoopAsync);
        }

        public LoopbackServer Reply(int status, string body, string contentType = "application/json")
        {
            _replies.Enqueue(_ => (status, body, contentType));
            return this;
        }

        public LoopbackServer Reply(Func<RecordedRequest, (int Status, string Body, string ContentType)> reply)
        {
            _replies.Enqueue(reply);
            return this;
        }

        public RecordedRequest Single()
        {
            // Throws unless exactly one request has been recorded.
            lock (Requests) return Requests.Single();
        }

        public RecordedRequest this[int index]
        {
            get { lock (Requests) return Requests[index]; }
        }

        private async Task LoopAsync()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext ctx;
                // After Dispose stops the listener, GetContextAsync throws, and returning here
                // ends the loop.
                try { ctx = await _listener.GetContextAsync().ConfigureAwait(false); }
                catch (Exception) { return; }

                var req = ctx.Request;
                string body;
                // Log servers are sent gzip bodies (Content-Encoding: gzip); they are recorded as text.
                var input = req.Headers["Content-Encoding"] == "gzip" ? new GZipStream(req.InputStream, CompressionMode.Decompress) : req.InputStream;
                // Uses the request's reported encoding, or UTF-8 when none is reported.
                using (var reader = new StreamReader(input, req.ContentEncoding ?? Encoding.UTF8))
                    body = reader.ReadToEnd();

                var recorded = new RecordedRequest
                {
                    Method = req.HttpMethod,
                    Path = req.Url.AbsolutePath,
                    Query = req.Url.Query,
                    Headers = req.Headers.AllKeys.ToDictionary(k => k, k => req.Headers[k], StringComparer.OrdinalIgnoreCase),
                    ContentType = req.ContentType,
                    Body = body
                };
                // The request is recorded before the reply is sent, so it is in Requests by the
                // time the client sees the response.
                lock (Requests) Requests.Add(recorded);

                // For example, after Reply(500, "x") and two requests, the first request gets 500
                // "x" and the second gets 200 "{}".
                var (status, text, type) = _replies.TryDequeue(out var reply) ? reply(recorded) : (200, "{}", "application/json");
                try
                {
                    var bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
                    ctx.Response.StatusCode = status;
                    // A null content type leaves the response's content type unset.
                    if (type != null) ctx.Response.ContentType = type;
                    ctx.Response.ContentLength64 = bytes.Length;
                    ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    ctx.Response.Close();
                }
                catch (Exception) { }
            }
        }

        public void Dispose()
        {
            try { _listener.Stop(); _listener.Close(); } catch (Exception) { }
            // Waits at most five seconds for the loop to end.
            try { _loop.Wait(TimeSpan.FromSeconds(5)); } catch (Exception) { }
        }

        /// <summary>
        /// An HttpClient whose requests keep their path and query but go to this server, for
        /// clients whose base addresses are fixed (the Open Delivery partners).
        /// </summary>
        public HttpClient RedirectingClient() => new HttpClient(new RedirectHandler(new Uri(BaseAddress)) { InnerHandler = new HttpClientHandler() });

        private sealed class RedirectHandler : DelegatingHandler
        {
            private readonly Uri _target;

            public RedirectHandler(Uri target) => _target = target;

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                // Only scheme, host and port are replaced. A request for /orders?page=2 on any
                // host goes to BaseAddress + /orders?page=2.
                request.RequestUri = new UriBuilder(request.RequestUri) { Scheme = _target.Scheme, Host = _target.Host, Port = _target.Port }.Uri;
                return base.SendAsync(request, cancellationToken);
            }
        }
    }
}
