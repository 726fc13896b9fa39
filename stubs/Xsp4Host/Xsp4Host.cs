// Stands in for Mono's xsp4, which Debian ships (4.2) built against TLS classes that Mono 6.8's Mono.Security no
// longer has, so it stops at start. Like xsp4 it serves an ASP.NET application folder on a loopback port: ASP.NET's
// own hosting (ApplicationHost, HttpRuntime) runs the app, and an HttpListener carries the requests to it.
// Usage: mono Xsp4Host.exe --root <app folder> --port <port> [--address 127.0.0.1]
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Web;
using System.Web.Hosting;

namespace Xsp4Host
{
    public class Servidor : MarshalByRefObject
    {
        public static void Main(string[] args)
        {
            string raiz = ".", endereco = "127.0.0.1", porta = "8080";
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--root") raiz = args[i + 1];
                else if (args[i] == "--port") porta = args[i + 1];
                else if (args[i] == "--address") endereco = args[i + 1];
            }
            raiz = Path.GetFullPath(raiz);
            // ASP.NET loads the host type from the application's bin folder.
            File.Copy(typeof(Servidor).Assembly.Location, Path.Combine(raiz, "bin", Path.GetFileName(typeof(Servidor).Assembly.Location)), true);
            var servidor = (Servidor)ApplicationHost.CreateApplicationHost(typeof(Servidor), "/", raiz);
            servidor.Atender($"http://{endereco}:{porta}/");
        }

        public override object InitializeLifetimeService() => null;

        public void Atender(string prefixo)
        {
            var ouvinte = new HttpListener();
            ouvinte.Prefixes.Add(prefixo);
            ouvinte.Start();
            Console.WriteLine("Listening on " + prefixo);
            // Requests are handled one at a time on this thread, while xsp4 serves several at
            // once, so a slow page delays every request queued behind it.
            while (true)
            {
                var contexto = ouvinte.GetContext();
                try { HttpRuntime.ProcessRequest(new Requisicao(contexto)); }
                catch (Exception ex) { Console.Error.WriteLine(ex); contexto.Response.Abort(); }
            }
        }
    }

    /// <summary>One HttpListener request as ASP.NET sees it; the response is sent when ASP.NET finishes it.</summary>
    internal class Requisicao : SimpleWorkerRequest
    {
        private readonly HttpListenerContext _contexto;
        private readonly MemoryStream _resposta = new MemoryStream();
        private readonly byte[] _corpo;

        public Requisicao(HttpListenerContext contexto)
            : base(contexto.Request.Url.AbsolutePath.TrimStart('/'), contexto.Request.Url.Query.TrimStart('?'), null)
        {
            _contexto = contexto;
            // The whole request body is read into memory before ASP.NET sees the request.
            var corpo = new MemoryStream();
            contexto.Request.InputStream.CopyTo(corpo);
            _corpo = corpo.ToArray();
        }

        private HttpListenerRequest Pedido => _contexto.Request;
        public override string GetHttpVerbName() => Pedido.HttpMethod;
        public override string GetUriPath() => Pedido.Url.AbsolutePath;
        public override string GetRawUrl() => Pedido.RawUrl;
        /// <summary>
        /// The version is fixed at HTTP/1.1 whatever the client sent, unlike xsp4, which reports
        /// the request's own version.
        /// </summary>
        public override string GetHttpVersion() => "HTTP/1.1";
        public override string GetRemoteAddress() => Pedido.RemoteEndPoint.Address.ToString();
        public override string GetLocalAddress() => Pedido.LocalEndPoint.Address.ToString();
        public override int GetLocalPort() => Pedido.LocalEndPoint.Port;
        public override string GetKnownRequestHeader(int index) => Pedido.Headers[GetKnownRequestHeaderName(index)];
        public override string GetUnknownRequestHeader(string name) => Pedido.Headers[name];

        public override string[][] GetUnknownRequestHeaders()
        {
            var cabecalhos = new List<string[]>();
            foreach (string nome in Pedido.Headers)
                if (GetKnownRequestHeaderIndex(nome) < 0)
                    cabecalhos.Add(new[] { nome, Pedido.Headers[nome] });
            return cabecalhos.ToArray();
        }

        public override byte[] GetPreloadedEntityBody() => _corpo;
        public override bool IsEntireEntityBodyIsPreloaded() => true;

        public override void SendStatus(int statusCode, string statusDescription)
        {
            _contexto.Response.StatusCode = statusCode;
            _contexto.Response.StatusDescription = statusDescription;
        }

        public override void SendKnownResponseHeader(int index, string value) => SendUnknownResponseHeader(GetKnownResponseHeaderName(index), value);

        public override void SendUnknownResponseHeader(string name, string value)
        {
            if (name == "Content-Length") return;
            // Headers.Add keeps every value of a repeated header (AddHeader keeps only the last Set-Cookie).
            if (name == "Location") _contexto.Response.RedirectLocation = value;
            else _contexto.Response.Headers.Add(name, value);
        }

        public override void SendResponseFromMemory(byte[] data, int length) => _resposta.Write(data, 0, length);

        public override void SendResponseFromFile(string filename, long offset, long length)
        {
            var dados = File.ReadAllBytes(filename);
            _resposta.Write(dados, (int)offset, (int)length);
        }

        /// <summary>
        /// The response is held in memory and sent, with its length, only at the final flush, so
        /// earlier flushes of a page reach the client no sooner, unlike xsp4, which sends them as
        /// they come.
        /// </summary>
        public override void FlushResponse(bool finalFlush)
        {
            if (!finalFlush) return;
            var dados = _resposta.ToArray();
            _contexto.Response.ContentLength64 = dados.Length;
            _contexto.Response.OutputStream.Write(dados, 0, dados.Length);
            _contexto.Response.Close();
        }

        public override void EndOfRequest() { }
    }
}
