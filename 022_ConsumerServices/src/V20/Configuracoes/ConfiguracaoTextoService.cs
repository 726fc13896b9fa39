/*
 * Stores and reads text-valued settings, keyed by the string config.ToString() produces for a
 * ConfiguracoesTexto value. Saving goes through SalvarInternal, which upserts a CONFIGURACAOTEXTO
 * row stamped with the database server's clock and validates it before writing. Reading in
 * SelecionarValor uses the command unit's query rather than the repository. The public methods
 * turn exceptions into responses, and reads and deletes pass DataException through DbErrorHandler.
 */
using System;
using System.Data;

using CALVONO.Consumer.Data.Entities;

using Consumer.CommonObjects.Responses;
using Consumer.Utils.Extensions;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;

using Consumer.Resources.Services;

using Models = Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoTextoModels;
using Consumer.ServiceAbstractions.Services.Configuracoes;

namespace Consumer.Services.V20.Configuracoes
{

    public class ConfiguracaoTextoService : ServiceUnit, IConfiguracaoTextoService
    {
        #region [ MÉTODOS ]
        private void SalvarInternal(string parametro, string valor)
        {
            // Tracks whether the row was created here, since result is reassigned and the later
            // Add-or-Modify choice depends on it.
            bool isNew = false;
            var result = Options.Unit.ConfiguracaoTexto.SelecionarParametro(parametro);
            if (result is null)
            {
                isNew = true;
                result = new CONFIGURACAOTEXTO
                {
                    PARAMETRO = parametro,
                    DATAINSERT = Options.Unit.Db.ObterDataHoraServidor()
                };
            }
            else
            {
                result.DATAUPDATE = Options.Unit.Db.ObterDataHoraServidor();
            }
            result.VALOR = valor;
            // Validation runs after the value is set and before Add or Modify, so an invalid row
            // is never written. The exception it throws reaches Salvar's catch and becomes an
            // ErroAoSalvar response.
            result.GetValidationResponse().ThrowWhenFalse();

            if (isNew)
            {
                Options.Unit.ConfiguracaoTexto.Add(result);
            }
            else
            {
                Options.Unit.ConfiguracaoTexto.Modify(result);
            }
        }

        /// <summary>
        /// Salva uma configuração do tipo texto no estabelecimento.
        /// </summary>
        /// <param name="config">Parâmetro da configuração</param>
        /// <param name="valor">Valor da configuração</param>
        /// <returns>Resposta</returns>
        public IExecutionResponse Salvar(Models.ConfiguracoesTexto config, string valor)
        {
            IExecutionResponse response;
            try
            {
                // The stored key is whatever config.ToString() returns, so renaming that value's
                // text changes which row is read or written.
                var parametro = config.ToString();
                SalvarInternal(parametro, valor);
                response = new ExecutionResponse(true, PadraoRes.SalvoComSucesso);
            }
            catch (Exception ex)
            {
                Logger?.WriteError(ex, "Salvar");
                response = new ExecutionResponse(ex, PadraoRes.ErroAoSalvar);
            }
            return response;
        }
        /// <summary>
        /// Returns null when no row exists for the parameter. On failure it logs the parameter name
        /// and the exception, then rethrows, so the caller decides how to respond.
        /// </summary>
        private string RetornarConfiguracaoInternal(string parametro)
        {
            string valor = null;
            try
            {
                var result = Options.Unit.ConfiguracaoTexto.SelecionarParametro(parametro);
                if (result != null)
                {
                    valor = result.VALOR;
                }
            }
            catch (DataException dataEx)
            {
                Logger?.WriteInfo(parametro);
                Logger?.WriteException(dataEx);
                throw;
            }
            catch (Exception ex)
            {
                Logger?.WriteInfo(parametro);
                Logger?.WriteException(ex);
                throw;
            }

            return valor;
        }
        public SingleResponse<string> SelecionarValor(Models.ConfiguracoesTexto config)
        {
            SingleResponse<string> response;
            try
            {
                var parametro = config.ToString();
                // A missing parameter is passed through as the command query's result, wrapped in
                // a successful response.
                var result = Options.CmdUnit.ConfiguracaoTextoCmd.SelecionarValor(parametro);
                response = new SingleResponse<string>(result);
            }
            catch (DataException dbEx)
            {
                Logger?.WriteException(dbEx);
                // Database errors are translated by DbErrorHandler into a response, while other
                // exceptions are wrapped directly without logging.
                response = DbErrorHandler.HandleException(dbEx).ToSingleResponse<string>();
            }
            catch (Exception ex)
            {
                response = new SingleResponse<string>(ex);
            }
            return response;
        }
        public IExecutionResponse Excluir(Models.ConfiguracoesTexto config)
        {
            var parametro = config.ToString();
            IExecutionResponse response;
            try
            {
                // Deleting a parameter that has no row is not an error: the method returns a
                // default ExecutionResponse.
                var result = Options.Unit.ConfiguracaoTexto.SelecionarParametro(parametro);
                if (result != null)
                {
                    // Removal is by the row's CODIGO, so the row is first looked up by its
                    // parameter name.
                    Options.Unit.ConfiguracaoTexto.Remove(result.CODIGO);
                }
                response = new ExecutionResponse();
            }
            catch (DataException dbEx)
            {
                Logger?.WriteException(dbEx);
                response = DbErrorHandler.HandleException(dbEx).ToSingleResponse<string>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                response = new SingleResponse<string>(success: false, "Ocorreu um erro ao excluir o parâmetro");
            }
            return response;
        }
        #endregion
    }

}
