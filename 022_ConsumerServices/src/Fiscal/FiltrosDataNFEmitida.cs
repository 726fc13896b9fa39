/*
 * Chooses which date filters issued notes: the note's emission date or the order's opening date.
 */
using System.ComponentModel;

namespace Consumer.Services.Fiscal
{
    public enum FiltrosDataNFEmitida
    {
        [Description("Data da Emissão da Nota")]
        EmissaoNota,

        [Description("Data de Abertura do Pedido")]
        AberturaPedido
    }
}
