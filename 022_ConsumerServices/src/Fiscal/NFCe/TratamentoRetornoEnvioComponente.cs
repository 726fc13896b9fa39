using System;
using CYSAREX.Componente.Fiscal;
using MelvoLix.NFCe;
using CALVONO.Common.Extensions;
using Consumer.Utils.Extensions.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.CommonObjects.Logging;

namespace Consumer.Services.Fiscal.NFCe
{
    /// <summary>
    /// Classe para fazer o tratamento do retorno do componente
    /// </summary>
    public class TratamentoRetornoEnvioComponente : ComponenteTratamentoRetorno
    {
        /// <summary>
        /// The raw component reply is handed to the base class, which splits it into fields and
        /// keeps it as MensagemOriginal.
        /// </summary>
        public TratamentoRetornoEnvioComponente(ILogger logger, string mensagemOriginal)
            : base(logger, mensagemOriginal)
        {
        }

        /// <summary>
        /// Realiza o tratamento do retorno e localiza os campos no retorno
        /// </summary>        
        /// <returns>Campos do retorno</returns>
        public SingleResponse<RetornoEnvioNota> TratarRetornoEnvioComponente()
        {
            // Every path either assigns a response or throws from inside the try, and each catch
            // assigns a response too. So res is never null when Success is checked after the
            // catches.
            SingleResponse<RetornoEnvioNota> res = null;
            try
            {
                //Resgata um array dos campos retornados pelo componente
                var retTrat = TratarRetornoComponente();
                //Verifica se ocorreu sucesso
                if (!retTrat.Success)
                    throw new ResponseException(retTrat);
                //Resgata o array dos campos
                var campos = retTrat.Model;
                // The fields are read by position below, so fewer than four means the reply cannot
                // be mapped to a result.
                if (campos.Length < 4)
                    throw new Exception("Quantidade de campos menor do que o esperado: " + MensagemOriginal);
                //Cria um objeto com o retorno do envio da nota
                var envio = new RetornoEnvioNota()
                {
                    MensagemOriginal = MensagemOriginal
                };

                envio.NumeroProtocolo = campos[0];
                envio.ChaveAcesso = campos[1];
                // Throws if the status field is not an integer that fits in a short. The general
                // catch then turns that into a failed response.
                envio.CodigoStatus = Convert.ToInt16(campos[2]);
                envio.MensagemStatus = campos[3];
                // Overwrites the raw message set in the initializer with a summary. For example,
                // key K, protocol P, status 100 and text "ok" give "Chave:K;Protocol:P;Retorno
                // Sefaz:100-ok".
                envio.MensagemOriginal = "Chave:" + campos[1] + ";Protocolo:" + campos[0] + ";Retorno Sefaz:" + campos[2] + "-" + campos[3];
                res = new SingleResponse<RetornoEnvioNota>(envio);
            }
            catch (ResponseException exResp)
            {
                // Reuses the message of the failed component reply without adding a prefix, so the
                // caller sees the component's own text.
                logger?.WriteError(exResp.Message);
                res = new SingleResponse<RetornoEnvioNota>(false, exResp.Message);
            }
            catch (InvalidProgramException exIp)
            {
                logger?.WriteError(exIp, "InvalidProgram");
                res = new SingleResponse<RetornoEnvioNota>(false, "Erro no tratamento do envio: " + exIp.GetInnerMostExceptionMessage());
            }
            catch (Exception ex)
            {
                logger?.WriteError(ex, "General");
                res = new SingleResponse<RetornoEnvioNota>(false, "Erro geral no tratamento do envio: " + ex.GetInnerMostExceptionMessage());
            }
            //Caso não tenha sucesso no resultado, grava a trilha
            if (!res.Success)
                logger?.WriteInfo(MensagemOriginal);
            //Retorna a resposta
            return res;
        }
    }
}
