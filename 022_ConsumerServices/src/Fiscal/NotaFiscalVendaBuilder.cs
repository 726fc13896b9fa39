/*
 * Declares the sending parameters for a fiscal note: a resend flag with its resend info, the
 * document model, the emission type, the station code, and batch and confirmed-situation flags. It
 * also defines a short-backed note type enum.
 */
using CALVONO.Common;
using CALVONO.Common.Fiscal;

namespace Consumer.Services.Fiscal
{
    public interface IEnvioParam
    {
        /// <summary>
        /// Reenvio de uma NF.
        /// </summary>
        bool Reenvio { get; set; }

        ModelosDocumentoFiscal ModeloFiscal { get; set; }

        TiposEmissaoNF TipoEmissao { get; set; }

        InfoReenvioNF InfoReenvio { get; set; }

        short CodigoEstacao { get; set; }

        bool EmissaoEmLote { get; set; }

        bool SituacaoConfirmada { get; set; }
    }

    /// <summary>
    /// Members are implicitly numbered 0 to 3, so Terceiros is the default value.
    /// </summary>
    public enum NFTipos: short
    {
        Terceiros,
        Venda,
        ReclassificacaoSaida,
        ReclassificacaoEntrada
    }
}
