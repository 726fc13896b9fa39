/*
 * Sends NFe configuration parameters to the remote fiscal service and reports the outcome as an
 * ExecutionResponse. ConfigurarNumeracaoAutomaticaAsync builds a single "NumeroAutomatico"
 * parameter and passes it to AtualizarConfiguracaoOnlineAsync. That method selects the environment
 * by TipoAmbiente, attaches authorization, packs the group, CNPJ and parameter pairs into a
 * DadosModoNFe, and calls ConfigurarAsync. Failures come back as unsuccessful responses instead of
 * propagating as exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Consumer;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Resultados;
using Consumer.CommonObjects.Responses;
using Consumer.Resources.Services;
using Consumer.Utils.Extensions.Responses;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.Fiscal.NFXmlModels;
using Consumer.Services.Fiscal.Info;
using Consumer.Utils.Extensions.Logging;
using System.ComponentModel.DataAnnotations;
using System.Data.Entity;
using CALVONO.Common.Extensions;
using CYSAREX.Componente.Fiscal;
using CYSAREX.Componente.Fiscal.NFe;
using MelvoLix;
using MelvoLix.Commom;
using MelvoLix.NFe;

using Consumer.Core.Json;
using System.Text.Json;

namespace Consumer.Services.Fiscal.NFe
{
    /// <summary>
    /// Classe de serviço de NFe 
    /// </summary>
    public partial class NFeService
    {
        /// <summary>
        /// Always returns a response: a failed reply from ConfigurarAsync and any other exception
        /// both become a failed ExecutionResponse.
        /// </summary>
        private async Task<ExecutionResponse> AtualizarConfiguracaoOnlineAsync(ParametroServicoGalroNix paramServico, ModoParametroNFe paramModo)
        {
            ExecutionResponse resp = null;
            ExecutionResponse respAtualiz = null;
            string mensagem = null;

            try
            {
                // Each key-value pair in paramModo.Parametros becomes one command-or-field entry
                // sent to the service.
                var vetParamModo = paramModo.Parametros.ToArray<KeyValuePair<string, string>>().ToEnumerable();

                var ambienteNfe = FactoryNFe.Selecionar(paramServico.TipoAmbiente);
                // The authorization travels on the environment object passed to ConfigurarAsync.
                ambienteNfe.Autorizacao = paramServico.ObterAutorizacao();

                var dadosModoNfe = new DadosModoNFe()
                {
                    Grupo = paramServico.Grupo,
                    Cnpj = paramServico.Cnpj
                };

                dadosModoNfe.ComandoOuCampo.AddRange(vetParamModo);

                var servicoNFe = new ServicoTSNFe(Logger);

                respAtualiz = await servicoNFe.ConfigurarAsync(ambienteNfe, dadosModoNfe);

                // A failed reply is thrown as ResponseException so the first catch builds the
                // result from it; a success only logs the returned message.
                if (!respAtualiz.Success)
                    throw new ResponseException(respAtualiz);
                else
                    Logger?.WriteInfo($"Retorno: {respAtualiz.Message}");

                resp = new ExecutionResponse(true, "Configurações atualizadas com com sucesso!");

            }
            catch (ResponseException respEx)
            {
                Logger?.WriteError(respEx, "Response");
                mensagem = respEx.Message;
                // The result is built from the service's own failed response.
                resp = new ExecutionResponse(respEx);
            }
            catch (Exception ex)
            {
                Logger?.WriteError(ex, "General");
                // Other exceptions get a fixed prefix plus the innermost exception message.
                mensagem = "Não foi possível atualizar as configurações: " + ex.GetInnerMostExceptionMessage();
                resp = new ExecutionResponse(ex, mensagem);
            }

            return resp;
        }

        private async Task<ExecutionResponse> ConfigurarNumeracaoAutomaticaAsync(ParametroServicoGalroNix paramServico, EnvioParametroNFe paramEnvio, bool habilitar)
        {
            string valorNumeroAuto = null;

            // True sends "1" and false sends "0", because parameter values are strings.
            valorNumeroAuto = habilitar ? "1" : "0";

            var vetParamModo = new ModoParametroNFe();
            vetParamModo.Parametros.Add(new KeyValuePair<string, string>("NumeroAutomatico", valorNumeroAuto));

            // Errors are already turned into responses inside this call, so nothing is caught
            // here.
            return await AtualizarConfiguracaoOnlineAsync(paramServico, vetParamModo);
        }

    }
}
