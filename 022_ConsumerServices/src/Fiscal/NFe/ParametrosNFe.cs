/*
 * Defines the parameter classes of NF-e operations (emission, query, printing, resolution,
 * cancellation, provider configuration, search of issued notes) and the parsing of a send's reply.
 * TratamentoRetornoNFe reads the raw reply kept by its ComponenteTratamentoRetorno base in two
 * ways: TratarRetornoEnvio splits the online service's text by the first separator it contains,
 * while TratarRetornoEnvioComponente takes the fields the base's TratarRetornoComponente already
 * produced. Both hand the fields to Criar, which maps the first four in order to protocol, key,
 * status code and message.
 */
using System;
using System.Collections.Generic;
using CALVONO.Common;
using CALVONO.Common.Fiscal;
using CYSAREX.Componente.Fiscal;
using Consumer.Utils.Extensions.Responses;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Utils.Extensions.Logging;
using MelvoLix;

namespace Consumer.Services.Fiscal.NFe
{
    /// <summary>Parameters of an NF-e emission or resend.</summary>
    public class EnvioParametroNFe : IEnvioParam
    {
        public bool Reenvio { get; set; }
        /// <summary>
        /// Defaults to NFe, so a new instance targets NF-e unless the model is changed.
        /// </summary>
        public ModelosDocumentoFiscal ModeloFiscal { get; set; } = ModelosDocumentoFiscal.NFe;
        public TiposEmissaoNF TipoEmissao { get; set; }
        public InfoReenvioNF InfoReenvio { get; set; }
        public short CodigoEstacao { get; set; }
        public bool EmissaoEmLote { get; set; }
        public bool SituacaoConfirmada { get; set; }
    }

    public class ConsultaParametroNFe
    {
        public List<KeyValuePair<string, string>> Filtros { get; set; } = new List<KeyValuePair<string, string>>();
        public List<string> Campos { get; set; } = new List<string>();
    }

    public class ImpressaoParametroNFe
    {
        public long CodigoNFe { get; set; }
        public Consumer.Common.TipoBuildEnum TipoBuild { get; set; }
    }

    public class ResolucaoParametroNFe
    {
        public long CodigoNFe { get; set; }
    }

    public class CancelamentoParametroNFe
    {
        public long CodigoNFe { get; set; }
        public string Justificativa { get; set; }
    }

    public class ModoParametroNFe
    {
        public List<KeyValuePair<string, string>> Parametros { get; set; } = new List<KeyValuePair<string, string>>();
    }

    public class ParametroPesquisaNFeEmitida
    {
        public FiltrosDataNFEmitida FiltroData { get; set; }
        public DateTime DataInicio { get; set; }
        public DateTime DataTermino { get; set; }
        public string NroDocumento { get; set; }
    }

    /// <summary>Reply of an NF-e send, from the online service ("protocolo|chave|cStat|xMotivo") or the component (XML).</summary>
    public class RetornoEnvioNFe
    {
        public string MensagemOriginal { get; set; }
        public string NumeroProtocolo { get; set; }
        public string Chave { get; set; }
        public short? CodigoStatus { get; set; }
        public string Mensagem { get; set; }
    }

    public class TratamentoRetornoNFe : ComponenteTratamentoRetorno
    {
        public TratamentoRetornoNFe(ILogger logger, string mensagemOriginal) : base(logger, mensagemOriginal) { }

        public SingleResponse<RetornoEnvioNFe> TratarRetornoEnvio(SeparadoresResultado iniciarPor)
        {
            if (string.IsNullOrEmpty(MensagemOriginal))
                return new SingleResponse<RetornoEnvioNFe>(false, "Retorno do envio vazio.");
            var separadores = SeparadoresResultadoExtension.ListarSeparadores(iniciarPor);
            // Separators are tried in the order ListarSeparadores returns for iniciarPor, and the
            // first found in the message is used; if none occurs the first is used, the split
            // yields one field, and the count check below rejects it.
            var separador = Array.Find(separadores, s => MensagemOriginal.Contains(s)) ?? separadores[0];
            var campos = MensagemOriginal.Split(new[] { separador }, StringSplitOptions.None);
            // An EXCEPTION marker in the first field makes the remaining fields, joined with " -
            // ", the error message; "EXCEPTION|Timeout|retry" split by "|" gives "Timeout -
            // retry".
            if (campos[0] == "EXCEPTION")
                return new SingleResponse<RetornoEnvioNFe>(false, string.Join(" - ", campos, 1, campos.Length - 1));
            // Fewer than four fields cannot fill protocol, key, status and message; any extra
            // fields are ignored by Criar.
            if (campos.Length < 4)
                return new SingleResponse<RetornoEnvioNFe>(false, "Quantidade de campos menor do que o esperado: " + MensagemOriginal);
            return new SingleResponse<RetornoEnvioNFe>(Criar(campos));
        }

        public SingleResponse<RetornoEnvioNFe> TratarRetornoEnvioComponente()
        {
            var ret = TratarRetornoComponente();
            // A failure of the base parse is passed on as a failed response of this type.
            if (!ret.Success) return ret.ToSingleResponse<RetornoEnvioNFe>();
            if (ret.Model.Length < 4)
                return new SingleResponse<RetornoEnvioNFe>(false, "Quantidade de campos menor do que o esperado: " + MensagemOriginal);
            return new SingleResponse<RetornoEnvioNFe>(Criar(ret.Model));
        }

        /// <summary>
        /// A status that is not a number, such as an empty field, becomes null instead of failing
        /// the parse; "100" becomes 100.
        /// </summary>
        private RetornoEnvioNFe Criar(string[] campos) => new RetornoEnvioNFe
        {
            MensagemOriginal = MensagemOriginal,
            NumeroProtocolo = campos[0],
            Chave = campos[1],
            CodigoStatus = short.TryParse(campos[2], out var c) ? c : (short?)null,
            Mensagem = campos[3]
        };
    }
}
