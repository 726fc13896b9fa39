using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using CALVONO.Consumer.Data.DbClient;
using Consumer.Common.Db;
using Consumer.Services;
using Consumer.ServiceAbstractions.Services.Pedidos.VendaModels;
using Tests.Shared;
using Xunit;

namespace Consumer.Mobile.Tests
{
    /// <summary>
    /// A fresh database with a waiter (Comanda and Smart Delivery permissions), a product and a payment form,
    /// and the 019 web app served on it by the Xsp4Host stand-in. One host per run: ASP.NET's compile folder
    /// is shared per application path.
    /// </summary>
    public sealed class MobileHost : TestDatabase, IDisposable
    {
        public const string Login = "garcom", Senha = "1234";
        public Uri Base { get; }
        public int Usuario { get; }
        public int Produto { get; }
        public int FormaPagamento { get; }
        public int Caixa { get; }
        private readonly Process _host;
        private readonly StringWriter _saida = new StringWriter();

        public MobileHost() : base("consumer-mobile-test")
        {
            // As the POS does at start: the settings cache, the parameter rows and the establishment's row.
            Consumer.Services.V20.ConfiguracaoFlyweight.Initialize(null, new DbAccessSettings(ConnectionString) { WriteLog = false });
            using (var fabrica = new ServiceFactory(null, new DbAccessSettings(ConnectionString) { WriteLog = false }))
                Assert.True(fabrica.CriarConfiguracaoService().CriarParametros().Success);
            Sql("INSERT INTO CONFIG (NOMEESTABELECIMENTO, LAT, LON) VALUES ('Casa', -23.5, -46.6)");
            var contato = Inserir("INSERT INTO CONTATOS (NOME, TIPO) VALUES ('Garçom', 'AA')");
            Usuario = Inserir("INSERT INTO USUARIOS (LOGIN, SENHA, TIPO, ATIVO, CODIGOCONTATO) VALUES (@p0, @p1, 'Atendente', 'S', @p2)", Login, SenhaUtils.Encriptar(Senha), contato);
            Sql("INSERT INTO ACESSO (USUARIO, PERMISSAO) VALUES (@p0, 53)", Usuario); // AcessarComandaMobile
            Sql("INSERT INTO ACESSO (USUARIO, PERMISSAO) VALUES (@p0, 55)", Usuario); // AcessarSmartDelivery
            var etiqueta = Inserir("INSERT INTO ETIQUETAS (DESCRICAO, TIPO, ORDEM) VALUES ('Bebidas', 'P', 0)");
            var unidade = Inserir("INSERT INTO UNIDADECOMERCIALIZACAO (SIGLA, DESCRICAO) VALUES ('UN', 'Unidade')");
            Produto = Inserir("INSERT INTO PRODUTOS (NOME, PRECOVENDA, PRECOCUSTO, CODIGOETIQUETA, ESTOQUEMINIMO, ESTOQUEATUAL, CODIGOPRODUTOTIPO, DESCONTINUADO, ITEMCOZINHA, CODIGOUNIDADECOMERCIAL) VALUES ('Suco', 12, 0, @p0, 0, 0, 1, 'N', 'N', @p1)", etiqueta, unidade);
            Sql("INSERT INTO PRODUTODETALHE (CODIGOPRODUTO, PRECOVENDA, PRECOCUSTO, ESTOQUECONTROLADO, DATAINSERT, DESKTOP, COMANDAMOBILE, CARDAPIODIGITAL, MELDANIA, TOTEM, CODIGOGUID) VALUES (@p0, 12, 0, 0, CURRENT_TIMESTAMP, 1, 1, 1, 1, 0, '')", Produto);
            FormaPagamento = Inserir("INSERT INTO FORMASPAGAMENTO (DESCRICAO, ATIVO) VALUES ('Dinheiro', 1)");
            Caixa = Inserir("INSERT INTO CAIXA (CODIGOUSUARIO, DATAABERTURA, SALDOINICIAL) VALUES (@p0, CURRENT_TIMESTAMP, 100)", Usuario);

            var root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "database", "schema.sql"))) root = Path.GetDirectoryName(root);
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var porta = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var info = new ProcessStartInfo("mono", $"\"{Path.Combine(root, "stubs/Xsp4Host/bin/Debug/net48/Xsp4Host.exe")}\" --root \"{Path.Combine(root, "019_CALVONOConsumerMobile")}\" --port {porta} --address 127.0.0.1")
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            info.EnvironmentVariables["ConnectionStrings__FirebirdConnection"] = ConnectionString;
            _host = Process.Start(info);
            _host.OutputDataReceived += (_, e) => { lock (_saida) _saida.WriteLine(e.Data); };
            _host.ErrorDataReceived += (_, e) => { lock (_saida) _saida.WriteLine(e.Data); };
            _host.BeginOutputReadLine();
            _host.BeginErrorReadLine();
            Base = new Uri($"http://127.0.0.1:{porta}/");

            // The first request starts the application and compiles the Razor views.
            try
            {
                using (var http = new HttpClient { Timeout = TimeSpan.FromSeconds(90) })
                    for (var fim = DateTime.Now.AddSeconds(90); ; Thread.Sleep(500))
                        try { http.GetAsync(new Uri(Base, "Comanda/Account/Login")).Result.Dispose(); break; }
                        catch (AggregateException) when (DateTime.Now < fim && !_host.HasExited) { }
            }
            catch (AggregateException ex)
            {
                Dispose();
                throw new InvalidOperationException("The host did not answer:\n" + Saida, ex);
            }
        }

        /// <summary>
        /// What the POS server (Consumer Agent) does with an order sent by the mobile: the mobile adds items
        /// without updating the totals (AtualizarValores = false) and tags the order M-NV/M-P2, which blocks
        /// payments until the agent has processed it. Here the totals are recalculated and the tag cleared.
        /// </summary>
        public void ProcessarComoConsumerAgent(int pedido)
        {
            using (var fabrica = new ServiceFactory(null, new DbAccessSettings(ConnectionString) { WriteLog = false }))
            {
                var resposta = fabrica.CriarVendaHubService().AtualizarValores(pedido, new AtualizacaoValorParam());
                Assert.True(resposta.Success, resposta.Message + "\n" + resposta.Exception);
            }
            Sql("UPDATE PEDIDOS SET TAG = NULL WHERE CODIGO = @p0", pedido);
        }

        /// <summary>An open delivery order (delivery type 1, status I) with a geocoded address.</summary>
        public int Entrega(int numero, double lat)
        {
            var cliente = Inserir("INSERT INTO CONTATOS (NOME, TIPO) VALUES (@p0, 'CF')", "Cliente " + numero);
            var endereco = Inserir("INSERT INTO ENDERECO (CODIGOCONTATO, PRINCIPAL, LAT, LON, LOGRADOURO, NUMERO, DATAINSERT) VALUES (@p0, 1, @p1, -46.6, 'Rua SD', @p2, CURRENT_TIMESTAMP)", cliente, lat, numero.ToString());
            var pedido = Inserir("INSERT INTO PEDIDOS (NUMERO, DATAABERTURA, NOME, TAG, CODIGOCONTATOCLIENTE) VALUES (@p0, CURRENT_TIMESTAMP, @p1, 'D', @p2)", numero, "SD " + numero, cliente);
            Sql("INSERT INTO DELIVERY (CODIGOPEDIDO, CODIGOCONTATO, CODIGOTIPOENTREGA, CODIGOENDERECO, STATUS, NOME) VALUES (@p0, @p1, 1, @p2, 'I', @p3)", pedido, cliente, endereco, "SD " + numero);
            return pedido;
        }

        public string Status(int pedido) => Sql("SELECT STATUS FROM DELIVERY WHERE CODIGOPEDIDO = @p0", pedido)?.ToString();

        public int Inserir(string sql, params object[] values) => Convert.ToInt32(Sql(sql + " RETURNING CODIGO", values));

        /// <summary>What the host wrote, to show with a failed request.</summary>
        public string Saida { get { lock (_saida) return _saida.ToString(); } }

        /// <summary>A client that keeps the cookies and does not follow redirects.</summary>
        public HttpClient Cliente() =>
            new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false }) { BaseAddress = Base, Timeout = TimeSpan.FromSeconds(60) };

        /// <summary>A signed-in client: the login page's anti-forgery token goes with the form.</summary>
        public HttpResponseMessage Entrar(HttpClient http, string login, string senha)
        {
            var pagina = http.GetStringAsync("Comanda/Account/Login").Result;
            var token = Regex.Match(pagina, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;
            return Post(http, "Comanda/Account/Login", "__RequestVerificationToken", token, "Login", login, "Password", senha);
        }

        public HttpResponseMessage Post(HttpClient http, string url, params string[] campos) =>
            http.PostAsync(url, new FormUrlEncodedContent(Enumerable.Range(0, campos.Length / 2)
                .Select(i => new System.Collections.Generic.KeyValuePair<string, string>(campos[2 * i], campos[2 * i + 1])))).Result;

        /// <summary>The named fields of the page's form whose action ends with the given path, with their values.</summary>
        public static string[] Formulario(string pagina, string acao)
        {
            var form = Regex.Matches(pagina, "<form[^>]*action=\"([^\"]*)\"[^>]*>(.*?)</form>", RegexOptions.Singleline).Cast<Match>()
                .First(m => m.Groups[1].Value.EndsWith(acao)).Groups[2].Value;
            return Regex.Matches(form, "<input[^>]*>").Cast<Match>().Select(m => m.Value).Where(i => i.Contains(" name=\""))
                .SelectMany(i => new[] { Atributo(i, "name"), WebUtility.HtmlDecode(Atributo(i, "value")) }).ToArray();
        }

        private static string Atributo(string tag, string nome) => Regex.Match(tag, " " + nome + "=\"([^\"]*)\"").Groups[1].Value;

        public new void Dispose()
        {
            try { if (!_host.HasExited) _host.Kill(); _host.WaitForExit(5000); } catch (InvalidOperationException) { }
            base.Dispose();
        }
    }

    [CollectionDefinition(Name)]
    public class MobileCollection : ICollectionFixture<MobileHost>
    {
        public const string Name = "019 web app on Xsp4Host";
    }
}
