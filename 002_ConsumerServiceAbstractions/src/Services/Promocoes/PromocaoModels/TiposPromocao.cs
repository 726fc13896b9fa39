using System.ComponentModel;

namespace Consumer.ServiceAbstractions.Services.Promocoes.PromocaoModels
{
    /// <summary>
    /// How an active promotion changes the item price. The Description is the text stored in
    /// PROMOCAOPRODUTODETALHE.TIPO (compared without case).
    /// </summary>
    public enum TiposPromocao
    {
        [Description("Desconto")]
        Desconto,
        [Description("Valor")]
        Valor,
        [Description("Item Grátis")]
        ItemGratis,
        [Description("Percentual Reajuste")]
        PercentualReajuste,
        [Description("Valor Fixo")]
        ValorFixo,
        [Description("Promocional Item Combo")]
        PromocionalItemCombo
    }
}
