using System.ComponentModel;

namespace Consumer.Services.Pagamento
{
    /// <summary>
    /// Status possíveis de uma transação PIX na Efí.
    /// </summary>
    public enum StatusTransacaoPix
    {
        /// <summary>
        /// Description holds the English status text; enum names are Portuguese, so text lookups
        /// must go through the attribute. Values are implicit by position.
        /// </summary>
        [Description("Confirmed")]
        Confirmado,

        [Description("Canceled")]
        Cancelado,

        [Description("Pending")]
        Pendente,

        [Description("Refunded")]
        Estornado,

        [Description("ManualReconciliation")]
        Reconciliado,

        // Other names the callers use for the same stored values.
        [Description("Confirmed")]
        Aprovado = Confirmado
    }
}
