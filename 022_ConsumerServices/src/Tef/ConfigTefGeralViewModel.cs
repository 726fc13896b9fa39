/*
 * Holds the general TEF settings: switches for TEF and TEF Pix, plus an optional payment option
 * and partner. Each property carries a Description attribute with its label.
 */
using System.ComponentModel;
using Consumer.TefAbstractions;

namespace Consumer.Services.Tef
{
    public class ConfigTefGeralViewModel
    {
        [Description("Utiliza integração com TEF")]
        public bool UtilizaTef { get; set; }

        [Description("Utiliza TEF Pix")]
        public bool UtilizaTefPix { get; set; }

        [Description("Opção de pagamento")]
        public TefOpcoesPagamento? OpcaoPagamento { get; set; }

        [Description("Parceiro de integração com TEF")]
        public TefParceiros? Parceiro { get; set; }
    }
}
