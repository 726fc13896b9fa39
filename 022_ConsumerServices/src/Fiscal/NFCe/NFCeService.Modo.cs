using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Db.Firebird.EF;
using Consumer.Utils.Extensions.Logging;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Context;
using System;
using System.Threading.Tasks;
using MelvoLix;
using MelvoLix.NFCe;

namespace Consumer.Services.Fiscal.NFCe
{
    public partial class NFCeService
    {
        #region AATualizarConfiguracaoOnlineAsync: Atualiza as configurações da NFC-e online.

        /// <summary>
        /// AATualizarConfiguracaoOnlineAsync: Atualiza as configurações da NFC-e online.
        /// </summary>
        /// <param name="paramServico">Provedor de parâmetros para o serviço de emissão de DF-e da GalroNix.</param>
        /// <param name="paramModo">Parâmetros de configuração para o modo contigência offline da NFC-e.</param>
        public async Task<ExecutionResponse> AtualizarConfiguracaoOnlineAsync(ParametroServicoGalroNix paramServico, ModoParametroNFCe paramModo)
        {
            // Only the catch blocks set mensagem, so the finally block logs an error only when the
            // update failed.
            ExecutionResponse resposta = null;
            string mensagem = null;
            try
            {
                // Monta o comando de texto do modo contigência.
                string comando = paramModo.Parametros.ToArray().ToStringNewLines();

                // Instancia o ambiente conforme o tipo de ambiente.
                AmbienteNFCe ambienteNFCe = FactoryNFCe.SelecionarAmbienteOnline(paramServico.TipoAmbiente, modeloDocumentoFiscal);
                // The authorization must be on the environment before the send, since the same
                // object is passed to the service call.
                ambienteNFCe.Autorizacao = paramServico.ObterAutorizacao();

                var dados = new DadosAtualizacaoConfigNFCe()
                {
                    Grupo = paramServico.Grupo,
                    Cnpj = paramServico.Cnpj,
                    ComandoOuCampo = comando,
                };

                // Envia o comando de configuração para a NFC-e.
                var servicoFiscal = new ServicoTSNFCe(Logger);
                // Success and failure come back in the response object. The catch blocks only
                // handle a rejected service result or an unexpected exception.
                var respostaServico = await servicoFiscal.AtualizarConfiguracoesSaaSAsync(ambienteNFCe, dados);

                // Quando ocorrer falha na comunicação do serviço da GalroNix.
                if (!respostaServico.Success)
                {
                    // Turns an unsuccessful service reply into the same failure path as
                    // exceptions, so the caller gets the reply's message in an ExecutionResponse.
                    throw new ResponseException(respostaServico);
                }

                // This is reached only on Success, and it reads Model.MensagemOriginal without a
                // null check.
                Logger?.WriteInfo($"Retorno: {respostaServico.Model.MensagemOriginal}");
                resposta = new ExecutionResponse() { Message = "Configurações atualizadas com com sucesso!" };
            }
            catch (ResponseException error)
            {
                mensagem = error.Message;
                resposta = new ExecutionResponse(error);
            }
            catch (Exception error)
            {
                // Uses the innermost exception's message, because wrapper exceptions usually carry
                // only generic text.
                mensagem = $"Não foi possível atualizar as configurações: {error.GetInnerMostExceptionMessage()}";
                resposta = new ExecutionResponse(error, mensagem);
            }
            finally
            {
                if (mensagem != null) Logger?.WriteError(mensagem);
            }

            return resposta;
        }

        #endregion AATualizarConfiguracaoOnlineAsync: Atualiza as configurações da NFC-e online.
    }
}
