/*
 * Holds plain data types and string constants for the NFCe service: mode and situation names,
 * parameter holders for identification, cancellation, deletion and search, an extended note view,
 * and a cancellation result. None of them holds logic beyond default values.
 */
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Progress;
using Consumer.CommonObjects.Responses;
using Consumer.Db.Firebird.EF;
using Consumer.Services.Geral;
using Consumer.Utils.Extensions;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common.Fiscal;
using CALVONO.Consumer.Data.Entities;
using System;
using System.Security.Cryptography;
using System.Runtime.ConstrainedExecution;
using FirebirdSql.Data.FirebirdClient;
using CALVONO.Common.Extensions;
using Consumer.Common;
using MelvoLix;
using CYSAREX.Componente.Fiscal.NFe;
using CYSAREX.Componente.Fiscal.NFCe;
using Consumer.Providers.Application;

namespace Consumer.Services.Fiscal.NFCe
{
    /// <summary>
    /// Each property returns a fixed literal through a getter, so, unlike the const fields below,
    /// these values cannot serve as switch case labels or attribute arguments.
    /// </summary>
    public class ModosEntradaNeverStop
    {
        public static string ContingenciaOffLine { get => "CONTINGENCIAOFFLINE"; }
        public static string Normal { get => "NORMAL"; }
    }

    public class SituacoesNFNeverStop
    {
        /// <summary>
        /// Situation names are upper-case literals, and default string equality compares them
        /// case-sensitively.
        /// </summary>
        public const string Autorizada = "AUTORIZADA";
        public const string Cancelada = "CANCELADA";
        public const string Pendente = "PENDENTE";
        public const string Rejeitada = "REJEITADA";
        public const string Exception = "EXCEPTION";

        #region Novos códigos
        public const string Recebida = "RECEBIDA";
        public const string Enviada = "ENVIADA";
        public const string Registrada = "REGISTRADA";
        public const string Inutilizada = "INUTILIZADA";
        public const string Denegada = "DENEGADA";
        #endregion
    }

    public class DadosCupomFiscal
    {
        public string ConteudoTx2 { get; set; }
    }

    public class DadosIdentificacao
    {
        public AcoesNF Acao { get; set; }
        public int CodigoNumericoAleatorio { get; set; }
        public int Serie { get; set; }
        /// <summary>
        /// Numero starts as null, so an identification without a number stays distinct from number
        /// 0.
        /// </summary>
        public int? Numero { get; set; } = null;
        public string Grupo { get; set; }
        /// <summary>
        /// Emission is normal unless the caller sets another type.
        /// </summary>
        public TiposEmissaoNF TipoEmissao { get; set; } = TiposEmissaoNF.Normal;
    }

    public class ExcluirRegistroNotaParam
    {
        public string Justificativa { get; set; }
        public string Usuario { get; set; }
    }

    public class EmissorCancelamentoParam
    {
        public string Justificativa { get; set; }
        /// <summary>
        /// Protocolo is 64-bit and CodigoStatus 16-bit; values must fit these ranges.
        /// </summary>
        public Int64 Protocolo { get; set; }
        public Int16 CodigoStatus { get; set; }
        public string MensagemStatus { get; set; }
        public bool EfetivaCancelamento { get; set; }

    }

    public class ResolucaoParam
    {
        public Int32 CodNF { get; set; }
        public Int32 Serie { get; set; }
    }

    public class NumeroSerieNFViewModel
    {
        public string Chave { get; set; }
    }

    public class NFCeModeloExtendido
    {
        /// <summary>
        /// Several numeric fields are nullable, so a missing value stays distinct from zero, while
        /// Serie, Numero and TipoEmissao always hold a value.
        /// </summary>
        public Int64? Codigo { get; set; }
        public int CodigoPedido { get; set; }
        public DateTime DataHoraEmissao { get; set; }
        public int CodigoNumericoAleatorio { get; set; }
        public int Serie { get; set; }
        public int Numero { get; set; }
        public string ChaveAcesso { get; set; }
        public Int16? SituacaoNFCe { get; set; }
        public string JustificativaCancelamento { get; set; }
        public Int64? ProtocoloCancelamento { get; set; }
        public Int16? CodigoTipoDocumento { get; set; }
        public string NumeroDocumentoDestinatario { get; set; }
        public decimal? Subtotal { get; set; }
        public decimal? Acrescimo { get; set; }
        public decimal? Desconto { get; set; }
        public decimal? Valor { get; set; }
        public Int16 TipoEmissao { get; set; }
        public Int64? CodigoNFInfo { get; set; }
        /// <summary>
        /// NumeroProtocolo is text, unlike the Int64 ProtocoloCancelamento above.
        /// </summary>
        public string NumeroProtocolo { get; set; }
    }

    public class ParametroPesquisaNFCeEmitida
    {
        public FiltrosDataNFEmitida FiltroData { get; set; }
        public DateTime DataInicio { get; set; }
        public DateTime DataTermino { get; set; }
        public string NroDocumento { get; set; }
    }

    public class RetornoCancelamentoNFCe
    {
        public bool ErroEnvio { get; set; }
        public string RetornoOriginal { get; set; }
        public Int64 Protocolo { get; set; }
        public Int16 CodigoStatus { get; set; }
        public string MensagemStatus { get; set; }
        public string ChaveAcesso { get; set; }

        public RetornoCancelamentoNFCe()
        {
            // This is the value bool already defaults to, so a new result starts as not being a
            // send error.
            ErroEnvio = false;
        }
    }


}
