/*
 * Declares the parameters for assembling fiscal note data: a seed code, recalculate and resend
 * flags, the system version, the station name, and optional recipient IBGE municipality and
 * note-info ids.
 */
using CALVONO.Common;
using CALVONO.Common.Fiscal;
using System;

namespace Consumer.Services.Fiscal.Info
{
    public interface IDadosNotaParam
    {
        int CodigoSemente { get; set; }

        bool CalcularValores { get; set; }

        bool Reenvio { get; set; }

        Version VersaoSistema { get; set; }

        string NomeEstacao { get; set; }

        int? CodigoIbgeMunicipioDestinatario { get; set; }
        long? CodNFInfo { get; set; }
    }

    /// <summary>
    /// Chooses which product price is used, cost or sale.
    /// </summary>
    public enum PrecosProduto
    {
        Custo,
        Venda
    }
}
