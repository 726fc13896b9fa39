/*
 * Base for services that work through an IUnitOptions unit instead of owning a context. It builds
 * a ServiceCreator lazily from the options' database settings and disposes the options if they are
 * disposable. It also tests the connection and wraps write operations in a fixed retry. Whether an
 * error is retried depends on a Firebird EF detection strategy combined with the unit's
 * transaction state; between attempts, pending inserts are detached and the connection is
 * refreshed.
 */
using Consumer.Abstractions.Data.V2;
using Consumer.Abstractions.RetryPattern;
using Consumer.CommonObjects.Logging;
using Consumer.ServiceAbstractions.Services;
using Consumer.Utils.Extensions.Logging;
using System;
using System.Runtime.CompilerServices;

namespace Consumer.Services
{
    public abstract class ServiceUnit : ServiceBase, IDisposable
    {
        private ServiceCreator creator;
        /*******************************************************/
        public IUnitOptions Options { get; internal set; }
        public IServiceFactory SrvFactory { get; internal set; }
        public ServiceCreator SrvCreator
        {
            get
            {
                // Built on first access from the current Logger and Options.DbSettings, so Options
                // must already be set by then. Later changes to either are not picked up.
                if (creator == null)
                {
                    creator = new ServiceCreator(this.Logger, Options.DbSettings);
                }
                return creator;
            }
        }

        public ServiceUnit()
        { }

        /*******************************************************/
        public void Dispose()
        {
            try
            {
                // Any exception from disposing the options is swallowed, so this Dispose never
                // throws.
                if (Options is IDisposable)
                    (Options as IDisposable).Dispose();
            }
            catch { }
        }
        /*******************************************************/
        protected Boolean TestarConexao()
        {
            try
            {
                // Any exception, including one from a null Options or Unit, is logged and reported
                // as false.
                if (Options.Unit.Util.TestarConexao(Logger))
                    return true;
                else return false;
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex,memberName: $"TestarConexao");
                return false;
            }
        }

        /*******************************************************/

        /// <summary>
        /// Cria uma estratégia de detecção de erros transient configurada para EF Firebird.
        /// </summary>
        protected IErrorDetectionStrategy CriarDeteccaoRetry()
        {
            var efStrategy = new Consumer.Db.Firebird.EF.EFFbErrorDetectionStrategy();
            return new Consumer.Common.RetryPattern.DetectionStrategies.TransactionAwareDetectionStrategy(
                efStrategy,
                () => Options.Unit.TransactionExists);
        }

        /// <summary>
        /// Constrói o callback OnRetry padrão usado por ExecutarComRetryGravacao.
        /// </summary>
        protected Action<Exception, int> CriarOnRetryGravacao([CallerMemberName] String origem = null)
        {
            return (ex, tentativa) =>
            {
                // origem holds the name of the method that called ExecutarComRetryGravacao, so
                // each alert shows which write was retried and the attempt number.
                Logger?.WriteAlert($"Tentativa {tentativa} de retry de gravação em '{origem}' falhou com erro: {ex.Message}. Descartando pendências e renovando conexão para próxima tentativa.");
                Options.Unit.DetachPendingInserts();
                Options.RefreshConnection();
            };
        }

        /// <summary>
        /// Envelope de retry transient dedicado a operações de GRAVAÇÃO (commit/inserts).
        /// Configuração específica: 2 attempts (apenas 1 retry), delay de 5s fixo.
        /// Antes de retentar, detach dos inserts pendentes e recriação de conexão.
        /// </summary>
        protected T ExecutarComRetryGravacao<T>(Func<T> acao, [CallerMemberName] String origem = null)
        {
            var retryStrategy = new Consumer.Common.RetryPattern.FixedStrategy(
                2,
                TimeSpan.FromSeconds(5));

            IRetryExecutor executor = new Consumer.Common.RetryPattern.RetryExecutor(Logger);

            // A fresh strategy, executor and callback are built on every call, so no retry state
            // is carried over between write operations.
            return executor.Execute(
                retryStrategy,
                CriarDeteccaoRetry(),
                acao,
                CriarOnRetryGravacao(origem));
        }
    }
}
