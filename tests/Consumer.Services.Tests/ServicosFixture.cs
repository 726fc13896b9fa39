using System;
using System.Collections.Generic;
using Consumer.Common.Db;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Financas.CaixaModels;
using Consumer.Services.V20;
using Tests.Shared;
using Xunit;

namespace Consumer.Services.Tests
{
    /// <summary>
    /// A fresh Firebird database made from database/schema.sql, shared by the tests of the
    /// collection. The services are reached only through ServiceFactory, built as the mobile app
    /// builds it; each test puts its own rows (own names, logins, codes) in the database.
    /// </summary>
    public sealed class ServicosFixture : TestDatabase
    {
        /// <summary>What the services logged; shown when a call fails.</summary>
        public LogMemoria Log { get; } = new LogMemoria();

        public ServicosFixture() : base("consumer-services-test")
        {
        }

        public ServiceFactory Fabrica(string connectionString = null) =>
            new ServiceFactory(Log, new DbAccessSettings(connectionString ?? ConnectionString) { WriteLog = false });

        /// <summary>The inner service creator, for the services the factory does not hand out.</summary>
        public ServiceCreator Criador() => new ServiceCreator(Log, new DbAccessSettings(ConnectionString) { WriteLog = false });

        /// <summary>
        /// What the POS does at start before a sale: the configuration cache points at the database, the
        /// parameters exist, and the establishment has its CONFIG row (CONFIGNFCE and PEDIDOSENHA come with
        /// the schema).
        /// </summary>
        public void IniciarComoPdv()
        {
            if (!ConfiguracaoFlyweight.IsInitialized)
                ConfiguracaoFlyweight.Initialize(Log, new DbAccessSettings(ConnectionString) { WriteLog = false });
            using (var fabrica = Fabrica()) Ok(fabrica.CriarConfiguracaoService().CriarParametros());
            if (Convert.ToInt32(Sql("SELECT COUNT(*) FROM CONFIG")) == 0) Sql("INSERT INTO CONFIG (NOMEESTABELECIMENTO) VALUES ('Casa')");
        }

        /// <summary>Runs an INSERT and returns the CODIGO of the new row.</summary>
        public int Inserir(string sql, params object[] values) => Convert.ToInt32(Sql(sql + " RETURNING CODIGO", values));

        /// <summary>A customer (contact of type CF).</summary>
        public int Cliente(string nome, string cpf = "", decimal saldo = 0m) =>
            Inserir("INSERT INTO CONTATOS (NOME, TIPO, CNPJOUCPF, SALDOATUALCONTACORRENTE, ARQUIVARFIADO) VALUES (@p0, 'CF', @p1, @p2, 'N')", nome, cpf, saldo);

        /// <summary>A user with its own contact.</summary>
        public int Usuario(string login, string senha = "segredo", string tipo = "Atendente", string ativo = "S") =>
            Inserir("INSERT INTO USUARIOS (LOGIN, SENHA, TIPO, ATIVO, CODIGOCONTATO) VALUES (@p0, @p1, @p2, @p3, @p4)",
                login, senha, tipo, ativo, Inserir("INSERT INTO CONTATOS (NOME, TIPO) VALUES (@p0, 'AA')", "Operador " + login));

        /// <summary>Opens a register for the user with no opening balance; returns its code.</summary>
        public int AbrirCaixa(ServiceFactory fabrica, int codUsuario)
        {
            Ok(fabrica.CriarCaixaService(null).Abrir(new AberturaCaixaParam { CodigoUsuario = codUsuario, SaldoInicial = 0m }));
            return Ok(fabrica.CriarVendaHubService().VerificarCaixaAberto(codUsuario)).Model.Value;
        }

        /// <summary>Asserts that the call succeeded; otherwise shows its message and the last log lines.</summary>
        public T Ok<T>(T resposta) where T : IExecutionResponse
        {
            Assert.True(resposta.Success, $"{resposta.Message}\n{resposta.Exception}\n{Log}");
            return resposta;
        }
    }

    /// <summary>Keeps the last lines the services logged.</summary>
    public sealed class LogMemoria : ILogger
    {
        private readonly Queue<string> _linhas = new Queue<string>();

        public void WriteLog(EntryStatus status, string source, string message, Exception exception = null, string user = null)
        {
            lock (_linhas)
            {
                _linhas.Enqueue($"{status} {source}: {message} {exception}");
                if (_linhas.Count > 10) _linhas.Dequeue();
            }
        }

        public override string ToString() { lock (_linhas) return string.Join("\n", _linhas); }
    }

    [CollectionDefinition(Name)]
    public class ServicosCollection : ICollectionFixture<ServicosFixture>
    {
        public const string Name = "Firebird database (022)";
    }
}
