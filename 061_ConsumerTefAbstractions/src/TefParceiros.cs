using System.ComponentModel;

namespace Consumer.TefAbstractions
{
    /// <summary>
    /// Parceiros de integração com TEF; saved as TEFTRANPAYGO.CODIGOPARCEIRO, with the same numbers
    /// as the TEFCONFIG groups of each partner.
    /// </summary>
    public enum TefParceiros : short
    {
        [Description("PayGo")]
        PayGo = 1,

        [Description("Elgin")]
        Elgin = 2
    }
}
