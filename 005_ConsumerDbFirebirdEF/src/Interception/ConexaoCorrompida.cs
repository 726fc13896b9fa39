using System;
using System.Data;
using System.Diagnostics;
using System.Threading;
using Consumer.Db.Firebird.Exceptions;
using FirebirdSql.Data.FirebirdClient;

namespace Consumer.Db.Firebird.EF.Interception
{
    /// <summary>
    /// Defesa contra protocolo Firebird dessincronizado: detecta a assinatura do erro e descarta a
    /// conexão (pool incluso), para que o protocolo quebrado não volte do pool.
    /// </summary>
    public static class ConexaoCorrompida
    {
        /// <summary>
        /// Janela mínima entre avisos. O descarte em si nunca é suprimido — só o aviso.
        /// </summary>
        private static readonly TimeSpan IntervaloEntreAvisos = TimeSpan.FromMinutes(5);

        private static readonly object sincronizacao = new object();
        private static readonly Stopwatch relogio = Stopwatch.StartNew();

        private static int interceptorRegistrado;
        private static TimeSpan? ultimoAviso;
        private static int descartesSemAviso;

        /// <summary>
        /// Disparado no máximo uma vez a cada <see cref="IntervaloEntreAvisos"/>, mesmo quando várias
        /// conexões são descartadas seguidas.
        /// </summary>
        public static event EventHandler<ConexaoDescartadaEventArgs> Descartada;

        /// <summary>
        /// Registra o interceptor de EF em <c>DbInterception</c>. <b>Global por domínio de aplicação</b>
        /// — vale para todo <c>DbContext</c>. Idempotente.
        /// </summary>
        public static void RegistrarInterceptor()
        {
            // Exchange makes registration happen once even when several threads call this
            // together; later calls see 1 and skip.
            if (Interlocked.Exchange(ref interceptorRegistrado, 1) == 0)
            {
                System.Data.Entity.Infrastructure.Interception.DbInterception.Add(
                    new ConexaoCorrompidaInterceptor());
            }
        }

        /// <summary>
        /// Se <paramref name="erro"/> indica protocolo Firebird dessincronizado, descarta a conexão
        /// (pool incluso), avisa o host e retorna <c>true</c>. O registro da falha original é
        /// responsabilidade do chamador.
        /// Se a detecção falhar, retorna <c>false</c> e deixa o erro seguir seu caminho.
        /// </summary>
        public static bool DescartarSeCorrompida(IDbConnection conexao, Exception erro)
        {
            // Detection runs before anything is closed, so a false result leaves the connection
            // and the error untouched.
            Exception dessincronia;

            try
            {
                dessincronia = FbProtocoloDessincronizado.Localizar(erro);
            }
            catch (Exception)
            {
                return false; // a detecção nunca pode mascarar o erro original nem derrubar o chamador
            }

            if (dessincronia == null)
                return false;

            // A non-Firebird connection is not closed, but a detected desync is still reported to
            // the host.
            if (conexao is FbConnection fbConnection)
                Descartar(fbConnection);

            Avisar(dessincronia);

            return true;
        }

        /// <summary>
        /// Closing first and clearing the pool second are kept in separate try blocks so a failed
        /// close still clears the pool.
        /// </summary>
        private static void Descartar(FbConnection conexao)
        {
            try
            {
                conexao.Close();
            }
            catch (Exception)
            {
                // Falha ao fechar não impede a limpeza do pool.
            }

            // Limpa o pool para que a conexão quebrada não seja reutilizada.
            try
            {
                // ClearPool acts on the whole pool tied to this connection's settings, so idle
                // connections that share it are dropped too.
                FbConnection.ClearPool(conexao);
            }
            catch (Exception)
            {
                // A conexão já está fechada; falha na limpeza do pool é ignorada.
            }
        }

        /// <summary>
        /// Avisa o host, mas no máximo uma vez a cada <see cref="IntervaloEntreAvisos"/>, informando
        /// quantos descartes ocorreram sem aviso nesse intervalo.
        /// </summary>
        private static void Avisar(Exception dessincronia)
        {
            int descartesDesdeAnterior;

            // The lock keeps the time check, the counter and the last-notice time consistent when
            // discards happen on several threads.
            lock (sincronizacao)
            {
                // A Stopwatch is used because it is not affected by changes to the system clock.
                var agora = relogio.Elapsed;

                // The first discard always notifies. Example: notices at minute 0, discards at
                // minutes 1 and 3 are counted, and a discard at minute 6 notifies with a count of
                // 2.
                if (ultimoAviso.HasValue && agora - ultimoAviso.Value < IntervaloEntreAvisos)
                {
                    descartesSemAviso++;
                    return;
                }

                ultimoAviso = agora;
                descartesDesdeAnterior = descartesSemAviso;
                descartesSemAviso = 0;
            }

            // The event is raised outside the lock so a slow or reentrant subscriber cannot block
            // other discards.
            try
            {
                // The sender is null because the source is static.
                Descartada?.Invoke(null, new ConexaoDescartadaEventArgs(dessincronia, descartesDesdeAnterior));
            }
            catch (Exception)
            {
                // Falha no assinante não pode afetar o tratamento do erro original.
            }
        }
    }

    /// <summary>
    /// Interceptor global de EF: descarta a conexão quando a execução de um comando falha com
    /// protocolo Firebird dessincronizado.
    /// </summary>
    internal sealed class ConexaoCorrompidaInterceptor
        : System.Data.Entity.Infrastructure.Interception.DbCommandInterceptor
    {
        public override void NonQueryExecuted(
            System.Data.Common.DbCommand command,
            System.Data.Entity.Infrastructure.Interception.DbCommandInterceptionContext<int> interceptionContext)
        {
            DescartarSeFalhou(command, interceptionContext.Exception);
        }

        public override void ReaderExecuted(
            System.Data.Common.DbCommand command,
            System.Data.Entity.Infrastructure.Interception.DbCommandInterceptionContext<System.Data.Common.DbDataReader> interceptionContext)
        {
            DescartarSeFalhou(command, interceptionContext.Exception);
        }

        public override void ScalarExecuted(
            System.Data.Common.DbCommand command,
            System.Data.Entity.Infrastructure.Interception.DbCommandInterceptionContext<object> interceptionContext)
        {
            DescartarSeFalhou(command, interceptionContext.Exception);
        }

        /// <summary>
        /// A null error means the command succeeded, so there is nothing to examine.
        /// </summary>
        private static void DescartarSeFalhou(System.Data.Common.DbCommand command, Exception erro)
        {
            if (erro == null)
                return;

            // The return value is ignored on purpose, because EF still raises the original
            // exception after this method returns.
            ConexaoCorrompida.DescartarSeCorrompida(command.Connection, erro);
        }
    }

    /// <summary>
    /// Aviso de conexão descartada por protocolo Firebird dessincronizado. O host assina e decide
    /// como avisar o usuário e registrar o erro.
    /// </summary>
    public class ConexaoDescartadaEventArgs : EventArgs
    {
        public ConexaoDescartadaEventArgs(Exception erro, int descartesSemAviso)
        {
            Erro = erro;
            DescartesSemAviso = descartesSemAviso;
        }

        /// <summary>A falha observada que condenou a conexão.</summary>
        public Exception Erro { get; }

        /// <summary>
        /// Conexões descartadas desde o último aviso que não foram avisadas.
        /// </summary>
        public int DescartesSemAviso { get; }
    }
}
