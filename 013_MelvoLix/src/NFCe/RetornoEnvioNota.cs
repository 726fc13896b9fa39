/*
 * Reads the reply of a note send. TratamentoRetornoEnvio takes the first line of the raw reply and
 * passes it, with the given SeparadoresResultado, to RetornoEnvioNota.TratarRetorno. It then
 * returns either the filled reply or a failure that carries it.
 */
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Utils.Extensions.Logging;
using System;
using System.Linq;

namespace MelvoLix.NFCe
{
    /// <summary>Reply of an NFC-e/SAT send: protocol, access key, status and its text.</summary>
    public class RetornoEnvioNota : RetornoBase
    {
        public string NumeroProtocolo { get; set; }
        public string ChaveAcesso { get; set; }
        public short CodigoStatus { get; set; }
        public string MensagemStatus { get; set; }
        public string CodigoAleatorioProtocolo { get; set; }

        /// <summary>
        /// Values are read by position: protocol, key, status code, then status text. A missing
        /// position gives null.
        /// </summary>
        protected override void TratarRetornoSucesso(string[] valores)
        {
            NumeroProtocolo = valores.ElementAtOrDefault(0);
            ChaveAcesso = valores.ElementAtOrDefault(1);
            // A missing status gives 0, while a non-numeric one throws FormatException.
            CodigoStatus = Convert.ToInt16(valores.ElementAtOrDefault(2));
            MensagemStatus = valores.ElementAtOrDefault(3);
            // Success is set here whatever the status code says.
            Sucesso = true;
        }
    }

    /// <summary>Reads the text reply of the sending service into a <see cref="RetornoEnvioNota"/>.</summary>
    public class TratamentoRetornoEnvio
    {
        private readonly ILogger logger;
        private readonly string mensagemOriginal;

        public TratamentoRetornoEnvio(ILogger logger, string mensagemOriginal)
        {
            this.logger = logger;
            this.mensagemOriginal = mensagemOriginal;
        }

        public SingleResponse<RetornoEnvioNota> TratarRetornoEnvio(SeparadoresResultado iniciarPor)
        {
            // A null or empty reply fails at once, without a RetornoEnvioNota.
            if (string.IsNullOrEmpty(mensagemOriginal))
                return new SingleResponse<RetornoEnvioNota>(false, "Retorno do envio vazio.");
            var retorno = new RetornoEnvioNota();
            // Only the first line carries the result; further lines are details.
            if (!retorno.TratarRetorno(mensagemOriginal.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None)[0], null, iniciarPor))
            {
                logger?.WriteInfo($"Retorno do envio inválido: {retorno.Mensagem}");
                // The partly filled reply still goes back with the failure, so its message can be
                // read.
                return new SingleResponse<RetornoEnvioNota>(false, retorno.Mensagem, retorno);
            }
            // The full text, every line included, is stored only on success.
            retorno.MensagemOriginal = mensagemOriginal;
            return new SingleResponse<RetornoEnvioNota>(retorno);
        }
    }
}
