/*
 * Base for service classes; it logs each outgoing request through an optional ILogger.
 * RegistrarSolicitacao wraps the details in a ConteudoSolicicaoEventArgs and writes the origin,
 * URL, a masked authorization and the payload as separate info lines.
 */
using Consumer.CommonObjects.Logging;
using Consumer.Utils.Extensions.Logging;
using System;

namespace MelvoLix
{
    public abstract class ServicoTSBase
    {
        /// <summary>
        /// May be null. Every use goes through ?., so logging is skipped when there is no logger.
        /// </summary>
        protected ILogger Logger;

        public ServicoTSBase(ILogger logger)
        {
            Logger = logger;
        }

        protected void RegistrarSolicitacao(string origem, string autorizacao, string url, string dados)
        {
            var conteudo = new ConteudoSolicicaoEventArgs
            {
                Origem = origem,
                Url = url,
                Autorizacao = autorizacao,
                Dados = dados
            };

            // Logger failures are swallowed, so a logging problem cannot abort the request that
            // called this.
            try
            {
                Logger?.WriteInfo("Origem: " + conteudo.Origem);
                Logger?.WriteInfo("Url: " + conteudo.Url);
                // Only whether an authorization exists is logged: **** when present and empty
                // otherwise, never its value.
                Logger?.WriteInfo("Autorizacao: " + (string.IsNullOrEmpty(conteudo.Autorizacao) ? "" : "****"));
                Logger?.WriteInfo("Dados: " + conteudo.Dados);
            }
            catch (Exception)
            {
            }
        }
    }
}
